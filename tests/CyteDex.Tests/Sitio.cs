using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using netDumbster.smtp;

namespace CyteDex.Tests;

// El sitio con un archivo de ventas propio y un servidor SMTP de prueba.
public class Sitio : WebApplicationFactory<Program>
{
    public string Ventas { get; } = Path.Combine(Path.GetTempPath(), $"ventas-{Guid.NewGuid():N}.json");
    public SimpleSmtpServer Correo { get; } = SimpleSmtpServer.Start();

    protected override void ConfigureWebHost(IWebHostBuilder builder) => builder
        .UseSetting("Ventas", Ventas)
        .UseSetting("Correo:Servidor", "localhost")
        .UseSetting("Correo:Puerto", Correo.Configuration.Port.ToString());

    // La página con su cookie y su token antiforgery, como los pide un navegador.
    public static async Task<string> Token(HttpClient cliente)
    {
        var html = await cliente.GetStringAsync("/");
        return WebUtility.HtmlDecode(Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Correo.Dispose();
        File.Delete(Ventas);
    }
}
