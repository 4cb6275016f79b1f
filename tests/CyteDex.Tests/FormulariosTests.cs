/*
 * Posts the newsletter and contact forms directly over HTTP with a real antiforgery token. It then
 * checks what was saved in the fixture's sales file or received by its test SMTP server. The token
 * from Sitio.Token is used with the same client whose cookie it pairs with.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;

namespace CyteDex.Tests;

public class FormulariosTests(Sitio sitio) : IClassFixture<Sitio>
{
    /// <summary>
    /// Adds the token as the __RequestVerificationToken field after the given form fields.
    /// </summary>
    private static FormUrlEncodedContent Campos(string token, params (string, string)[] campos) =>
        new(campos.Select(c => KeyValuePair.Create(c.Item1, c.Item2)).Append(KeyValuePair.Create("__RequestVerificationToken", token)));

    private static readonly (string, string)[] Mensaje =
        [("name", "Ana López"), ("email", "ana@correo.example"), ("subject", "Equipaje"), ("message", "¿Cuántas maletas puedo llevar?")];

    [Fact]
    public async Task El_boletin_guarda_cada_correo_una_vez_y_no_guarda_uno_vacio()
    {
        var cliente = sitio.CreateClient();
        var token = await Sitio.Token(cliente);

        // The first address is stored, the empty one is skipped, and the uppercase variant is a
        // case-insensitive duplicate; all three still return 200.
        foreach (var correo in new[] { "ana@correo.example", "", "ANA@correo.example" })
            Assert.Equal(HttpStatusCode.OK, (await cliente.PostAsync("/", Campos(token, ("email", correo)))).StatusCode);
        // An empty token fails ValidateAntiForgeryToken with 400, so this address is never stored.
        Assert.Equal(HttpStatusCode.BadRequest, (await cliente.PostAsync("/", Campos("", ("email", "luis@correo.example")))).StatusCode);

        using var ventas = JsonDocument.Parse(File.ReadAllText(sitio.Ventas));
        // Reading the file proves the subscriber list was saved, not just kept in memory.
        Assert.Equal(["ana@correo.example"], ventas.RootElement.GetProperty("Suscriptores").EnumerateArray().Select(s => s.GetString()));
    }

    [Fact]
    public async Task El_contacto_envia_el_mensaje_por_smtp()
    {
        var cliente = sitio.CreateClient();
        var respuesta = await cliente.PostAsync("/forms/contact.php", Campos(await Sitio.Token(cliente), Mensaje));

        Assert.Equal("OK", await respuesta.Content.ReadAsStringAsync());
        var correo = Assert.Single(sitio.Correo.ReceivedEmail);
        Assert.Equal("ana@correo.example", correo.FromAddress.Address);
        Assert.Equal("atencionalcliente@transportesejemplo.example", Assert.Single(correo.ToAddresses).Address);
        Assert.Equal("Equipaje", correo.Headers["Subject"]);
    }

    [Fact]
    public async Task El_contacto_avisa_cuando_no_hay_servidor_smtp()
    {
        // Binding to port 0 gets a free port, which is then released, so nothing is listening
        // there when the mail is sent.
        var libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        var puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
        libre.Stop();
        // A host built with only the port changed keeps the fixture's other settings. SmtpClient
        // fails to connect and the controller answers 400.
        var cliente = sitio.WithWebHostBuilder(b => b.UseSetting("Correo:Puerto", puerto.ToString())).CreateClient();

        var respuesta = await cliente.PostAsync("/forms/contact.php", Campos(await Sitio.Token(cliente), Mensaje));

        Assert.Equal(HttpStatusCode.BadRequest, respuesta.StatusCode);
        Assert.Equal("No se pudo enviar el mensaje. Inténtalo más tarde.", await respuesta.Content.ReadAsStringAsync());
    }
}
