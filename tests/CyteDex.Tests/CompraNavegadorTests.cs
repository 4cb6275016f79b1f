/*
 * Drives the booking modals in a real browser: search a route, pick runs, name passengers, choose
 * seats and a payment method, then read the summary. BuscarViaje, Pasajeros and Siguiente are the
 * shared steps. Each test opens a fresh tab and uses its own travel date, so sales made by one
 * don't change seat counts seen by another. Aprueba is left false on this site, so every purchase
 * ends pending payment.
 */
using System.Text.RegularExpressions;
using Microsoft.Playwright;
using static Microsoft.Playwright.Assertions;

namespace CyteDex.Tests;

[Collection("Navegador")]
public class CompraNavegadorTests(Navegador navegador)
{
    /// <summary>
    /// Always searches Ciudad de México to Tampico. An empty fecha leaves the form incomplete, as
    /// the missing-data test needs.
    /// </summary>
    private static async Task BuscarViaje(IPage pagina, string fecha, string? regreso = null)
    {
        await pagina.ClickAsync("#FormTicket button");
        await pagina.SelectOptionAsync("#OrigenM", "Ciudad de México");
        // The destination options appear only after the origin is chosen, so it waits for Tampico
        // to be attached before selecting it.
        await pagina.Locator("#Destino option[value=Tampico]").WaitForAsync(new() { State = WaitForSelectorState.Attached });
        await pagina.SelectOptionAsync("#Destino", "Tampico");
        await pagina.FillAsync("#DiaSalida", fecha);
        if (regreso != null)
        {
            await pagina.CheckAsync("#switch");
            await pagina.FillAsync("#DiaRegreso", regreso);
        }
        await pagina.ClickAsync("#ModalMovil input[value=Buscar]");
    }

    /// <summary>
    /// Each step of the modal has its own Siguiente, so only the active tab of the open modal is
    /// clicked.
    /// </summary>
    private static Task Siguiente(IPage pagina) =>
        pagina.Locator(".modal.show .tab-pane.active").GetByText("Siguiente").ClickAsync();

    // Elige la corrida, escribe los nombres y toma los asientos; "s" es el sufijo del tramo.
    private static async Task Pasajeros(IPage pagina, string s, string corrida, params (string Nombre, string Piso, int Asiento)[] pasajeros)
    {
        // The return leg "V2" lists its runs under "#CorridasR"; the other suffixes use their own
        // container. The corrida text is the departure time that picks the run.
        await pagina.Locator($"#Corridas{(s == "V2" ? "R" : s)} .corrida", new() { HasText = corrida }).GetByText("Seleccionar").ClickAsync();
        // Sets the ticket count to the number of passengers before the name inputs are filled in
        // order.
        await pagina.SelectOptionAsync($"#SelectBoletos{s} select", pasajeros.Length.ToString());
        for (var i = 0; i < pasajeros.Length; i++) await pagina.Locator($"#Asientos{s} input").Nth(i).FillAsync(pasajeros[i].Nombre);
        await Siguiente(pagina);
        foreach (var p in pasajeros)
        {
            // An empty Piso skips switching floors, as on single-floor Premier buses.
            if (p.Piso != "") await pagina.Locator($"#SeleccionarPiso{s}").GetByText(p.Piso).ClickAsync();
            await pagina.ClickAsync($"#Autobus{s} .asiento[data-asiento=\"{p.Asiento}\"]");
        }
        await Siguiente(pagina);
    }

    [Fact]
    public async Task Compra_sencilla_con_asientos_en_los_dos_pisos_que_luego_salen_ocupados()
    {
        var pagina = await navegador.Pagina();
        await BuscarViaje(pagina, "2031-01-10");
        // The 22:30 run is the Plus bus: seat 3 is on the 12-seat lower floor and seat 20
        // upstairs.
        await Pasajeros(pagina, "", "22:30", ("Ana López", "Planta baja", 3), ("Luis Pérez", "Planta alta", 20));
        await pagina.CheckAsync("#paypal");
        await Siguiente(pagina);

        // Two tickets at $760 give $1,520.00, and the unapproved charge leaves them pending.
        await Expect(pagina.Locator("#MetodoPagoV")).ToContainTextAsync(new Regex(@"Boletos: \d{6}, \d{6}\s*Total: \$1,520.00\s*.*pendiente de pago"));

        await pagina.ClickAsync("#ModalBusqueda .modal-header a");
        await BuscarViaje(pagina, "2031-01-10");
        // 52 seats minus the 2 just sold leaves 50.
        await Expect(pagina.Locator("#Corridas .corrida", new() { HasText = "22:30" })).ToContainTextAsync("50 asientos libres");
        await pagina.Locator("#Corridas .corrida", new() { HasText = "22:30" }).GetByText("Seleccionar").ClickAsync();
        await pagina.Locator("#Asientos input").FillAsync("Eva Ruiz");
        await Siguiente(pagina);
        // Seat 3, sold above, is now disabled for the next buyer.
        await Expect(pagina.Locator("#Autobus .asiento[data-asiento=\"3\"]")).ToBeDisabledAsync();
    }

    [Fact]
    public async Task Compra_redonda_por_los_siete_pasos()
    {
        var pagina = await navegador.Pagina();
        await BuscarViaje(pagina, "2031-02-10", "2031-02-12");
        // Two passengers on seats 1 and 2 of the 07:00 outbound run, which has one floor.
        await Pasajeros(pagina, "V", "07:00", ("Ana López", "", 1), ("Luis Pérez", "", 2));
        // The return leg reverses the route and shows the return date.
        await Expect(pagina.Locator("#SalidasR")).ToHaveTextAsync("Tampico → Ciudad de México, 2031-02-12");

        await pagina.Locator("#CorridasR .corrida", new() { HasText = "23:00" }).GetByText("Seleccionar").ClickAsync();
        // Passenger names typed for the outbound leg are carried over to the return leg.
        Assert.Equal(["Ana López", "Luis Pérez"], await pagina.Locator("#AsientosV2 input").EvaluateAllAsync<string[]>("es => es.map(e => e.value)"));
        await Siguiente(pagina);
        await pagina.ClickAsync("#AutobusV2 .asiento[data-asiento=\"5\"]");
        await pagina.ClickAsync("#AutobusV2 .asiento[data-asiento=\"6\"]");
        await Siguiente(pagina);
        await pagina.CheckAsync("#paynetV");
        await Siguiente(pagina);

        // Four tickets, two per leg, all on one summary.
        await Expect(pagina.Locator("#MetodoPagoV2")).ToContainTextAsync(new Regex(@"Boletos: \d{6}, \d{6}, \d{6}, \d{6}\s*Total: \$3,300.00\s*.*pendiente de pago"));
    }

    [Fact]
    public async Task La_busqueda_pide_los_datos_que_faltan()
    {
        var pagina = await navegador.Pagina();
        // With no date the search is refused: an alert names what is missing and the results modal
        // stays closed.
        await BuscarViaje(pagina, "");

        await Expect(pagina.Locator("#AlertDis")).ToBeVisibleAsync();
        await Expect(pagina.Locator("#noteAlert")).ToHaveTextAsync("Elige origen, destino y fecha de salida.");
        await Expect(pagina.Locator("#ModalBusqueda")).ToBeHiddenAsync();
    }

    [Fact]
    public async Task Ordenar_y_filtrar_cambian_la_lista_de_corridas()
    {
        var pagina = await navegador.Pagina();
        await BuscarViaje(pagina, "2031-03-10");
        var salidas = pagina.Locator("#Corridas .corrida strong");
        // By default runs are listed by departure time.
        await Expect(salidas).ToHaveTextAsync(["07:00", "22:30"]);

        await pagina.CheckAsync("#ModalBusqueda input[name=order][value=Precio]");
        // Ordering by price puts the 22:30 run first.
        await Expect(salidas).ToHaveTextAsync(["22:30", "07:00"]);
        await pagina.CheckAsync("#ModalBusqueda input[name=horario][value=Noche]");
        // The night filter keeps only 22:30, and the price order stays selected.
        await Expect(salidas).ToHaveTextAsync(["22:30"]);
        await Expect(pagina.Locator("#ModalBusqueda input[value=Precio]")).ToBeCheckedAsync();
        await pagina.CheckAsync("#ModalBusqueda input[name=order][value=Salida]");
        // Switching back to time order with a single result still shows just that run.
        await Expect(salidas).ToHaveTextAsync(["22:30"]);
    }

    [Fact]
    public async Task La_consulta_de_boletos_muestra_uno_comprado_y_pide_el_numero()
    {
        var pagina = await navegador.Pagina();
        // Buys a ticket straight through the JSON endpoint, resolving /Home/Comprar against the
        // page's address so it reaches the same site.
        var compra = await pagina.APIRequest.PostAsync(new Uri(new Uri(pagina.Url), "/Home/Comprar").ToString(), new()
        {
            DataObject = new { MetodoPago = "PayPal", Viajes = new[] { new { Corrida = 3, Fecha = "2031-04-10", Pasajeros = new[] { new { Nombre = "Ana López", Asiento = 9 } } } } }
        });
        // Takes the first ticket number from the Boletos array of the response.
        var numero = (await compra.JsonAsync())!.Value.GetProperty("Boletos")[0].GetInt32();

        await pagina.ClickAsync("input[value=Ingresar]");
        // Submitting with an empty number shows a prompt instead of a lookup.
        await Expect(pagina.Locator("#noteAlert")).ToHaveTextAsync("Escribe el número de tu boleto.");
        await pagina.FillAsync("#NumeroTicket", numero.ToString());
        await pagina.ClickAsync("input[value=Ingresar]");
        await Expect(pagina.Locator("#titleAlert")).ToHaveTextAsync($"Boleto {numero}");
        // The ticket shows its run's data and "Pendiente de pago", since the charge was not
        // approved.
        await Expect(pagina.Locator("#noteAlert")).ToHaveTextAsync("Ana López · Ciudad de México → Veracruz · 2031-04-10 · 08:30 · Asiento 9 · $720.00 · Pendiente de pago");
    }

    [Fact]
    public async Task El_aviso_de_privacidad_se_abre()
    {
        var pagina = await navegador.Pagina();
        await pagina.GetByRole(AriaRole.Link, new() { Name = "Aviso de Privacidad" }).ClickAsync();

        await Expect(pagina.Locator("#exampleModal")).ToBeVisibleAsync();
        await Expect(pagina.Locator("#exampleModal .modal-title")).ToHaveTextAsync("Aviso de Privacidad");
    }
}
