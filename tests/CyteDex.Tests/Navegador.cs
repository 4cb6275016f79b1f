using System.Net;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Playwright;

namespace CyteDex.Tests;

// El sitio en un puerto de Kestrel en 127.0.0.1 y el Chromium de Debian que lo abre.
public class Navegador : IAsyncLifetime
{
    public Sitio Sitio { get; } = new();
    private IPlaywright playwright = null!;
    private IBrowser chromium = null!;
    private string direccion = "";

    public async Task InitializeAsync()
    {
        Sitio.UseKestrel(o => o.Listen(IPAddress.Loopback, 0));
        Sitio.StartServer();
        direccion = Sitio.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        playwright = await Playwright.CreateAsync();
        chromium = await playwright.Chromium.LaunchAsync(new()
        {
            ExecutablePath = "/usr/bin/chromium",
            Args = ["--no-sandbox", "--disable-gpu", "--disable-background-networking"]
        });
    }

    // Una pestaña nueva con la página de inicio ya cargada.
    public async Task<IPage> Pagina()
    {
        var pagina = await chromium.NewPageAsync(new() { ViewportSize = new() { Width = 1280, Height = 900 } });
        // Lo que no es del sitio (las CDN de la página) falla al instante, como sin red.
        await pagina.RouteAsync(url => !url.StartsWith(direccion), ruta => ruta.AbortAsync());
        await pagina.GotoAsync(direccion + "/");
        return pagina;
    }

    public async Task DisposeAsync()
    {
        await chromium.DisposeAsync();
        playwright.Dispose();
        Sitio.Dispose();
    }
}

[CollectionDefinition("Navegador")]
public class ColeccionNavegador : ICollectionFixture<Navegador>
{
}
