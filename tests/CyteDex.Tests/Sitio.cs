using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace CyteDex.Tests;

// El sitio con un archivo de ventas propio, que se borra al terminar.
public class Sitio : WebApplicationFactory<Program>
{
    public string Ventas { get; } = Path.Combine(Path.GetTempPath(), $"ventas-{Guid.NewGuid():N}.json");

    protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseSetting("Ventas", Ventas);

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        File.Delete(Ventas);
    }
}
