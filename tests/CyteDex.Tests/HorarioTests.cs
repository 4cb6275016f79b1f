/*
 * Reads the schedule endpoints over HTTP and checks them against the schedule data: sorted
 * distinct origins, destination filtering, free seats per run, and the floor layout of each
 * service. The dates used have no sales in this fixture's own file, so runs show their full
 * capacity.
 */
using System.Net;
using System.Net.Http.Json;

namespace CyteDex.Tests;

public class HorarioTests(Sitio sitio) : IClassFixture<Sitio>
{
    private readonly HttpClient cliente = sitio.CreateClient();

    /// <summary>
    /// These records mirror the anonymous objects returned by Corridas and Asientos.
    /// </summary>
    public record CorridaVista(int Id, string Salida, int Duracion, decimal Precio, string Servicio, int Disponibles);
    public record AsientosVista(int[] Pisos, int[] Ocupados);

    [Fact]
    public async Task Origenes_y_destinos_salen_del_horario()
    {
        var origenes = await cliente.GetFromJsonAsync<string[]>("/Home/Origenes");
        Assert.Equal(new[] { "Álamo", "Cerro Azul", "Ciudad de México", "Ciudad del Carmen", "Coatzacoalcos", "Tampico", "Veracruz" }, origenes);

        // From Tampico the only destination is Ciudad de México.
        Assert.Equal(new[] { "Ciudad de México" }, await cliente.GetFromJsonAsync<string[]>("/Home/Destinos?origen=Tampico"));
        // Without origen every distinct destination is returned: seven.
        Assert.Equal(7, (await cliente.GetFromJsonAsync<string[]>("/Home/Destinos"))!.Length);
    }

    [Fact]
    public async Task Corridas_de_una_ruta_con_sus_asientos_libres()
    {
        var corridas = await cliente.GetFromJsonAsync<CorridaVista[]>(
            "/Home/Corridas?origen=Ciudad de México&destino=Tampico&fecha=2030-01-15");

        // Run 1 is Premier with 40 seats, and run 2 is Plus with 12 + 40 = 52.
        Assert.Equal(new[] { (1, "Premier", 40), (2, "Plus", 52) }, corridas!.Select(c => (c.Id, c.Servicio, c.Disponibles)));
        // A route with no runs gives an empty array rather than an error.
        Assert.Empty((await cliente.GetFromJsonAsync<CorridaVista[]>("/Home/Corridas?origen=Tampico&destino=Veracruz&fecha=2030-01-15"))!);
    }

    [Fact]
    public async Task Asientos_por_piso_segun_el_servicio()
    {
        Assert.Equal(new[] { 12, 40 }, (await cliente.GetFromJsonAsync<AsientosVista>("/Home/Asientos?corrida=2&fecha=2030-01-15"))!.Pisos);
        Assert.Equal(new[] { 40 }, (await cliente.GetFromJsonAsync<AsientosVista>("/Home/Asientos?corrida=1&fecha=2030-01-15"))!.Pisos);

        // An unknown run id gets a 400 with the text message, not an empty seat map.
        var desconocida = await cliente.GetAsync("/Home/Asientos?corrida=99&fecha=2030-01-15");
        Assert.Equal(HttpStatusCode.BadRequest, desconocida.StatusCode);
        Assert.Equal("La corrida no existe.", await desconocida.Content.ReadAsStringAsync());
    }
}
