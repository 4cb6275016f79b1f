/*
 * Exercises Comprar and Ticket over HTTP: an unpaid purchase that is saved and blocks seats, one
 * approved by the gateway, and each of Vender's rejection messages. The approved case builds its
 * own Sitio, so setting Aprueba leaves the shared fixture unchanged.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;

namespace CyteDex.Tests;

public class VentasTests(Sitio sitio) : IClassFixture<Sitio>
{
    public record Venta(int[] Boletos, decimal Total, bool Pagado);
    public record BoletoVista(int Numero, string Pasajero, string Origen, string Destino, string Fecha, string Salida, int Asiento, decimal Precio, string MetodoPago, bool Pagado);

    /// <summary>
    /// Builds the JSON body of a one-trip purchase as an anonymous object.
    /// </summary>
    private static object Compra(string metodo, int corrida, string fecha, params (string Nombre, int Asiento)[] pasajeros) => new
    {
        MetodoPago = metodo,
        Viajes = new[] { new { Corrida = corrida, Fecha = fecha, Pasajeros = pasajeros.Select(p => new { p.Nombre, p.Asiento }) } }
    };

    [Fact]
    public async Task Una_compra_sin_pagar_queda_registrada_y_ocupa_sus_asientos()
    {
        var cliente = sitio.CreateClient();
        // Run 2 is the Plus bus: seat 3 is downstairs and seat 20 upstairs.
        var respuesta = await cliente.PostAsJsonAsync("/Home/Comprar", Compra("PayPal", 2, "2030-02-01", ("Ana López", 3), ("Luis Pérez", 20)));
        var venta = (await respuesta.Content.ReadFromJsonAsync<Venta>())!;

        Assert.Equal(2, venta.Boletos.Length);
        // Numbers start at 100001, so they have six digits.
        Assert.All(venta.Boletos, n => Assert.Equal(6, n.ToString().Length));
        // 2 × 760 = 1520. The stub gateway returns false because Aprueba is unset.
        Assert.Equal((1520m, false), (venta.Total, venta.Pagado));
        // Ocupados comes back sorted.
        Assert.Contains("\"Ocupados\":[3,20]", await cliente.GetStringAsync("/Home/Asientos?corrida=2&fecha=2030-02-01"));
        // The two sold seats take the count from 52 down to 50.
        Assert.Contains("\"Disponibles\":50", await cliente.GetStringAsync("/Home/Corridas?origen=Ciudad de México&destino=Tampico&fecha=2030-02-01"));
        // The next day is unaffected, since seats are counted per date.
        Assert.Contains("\"Disponibles\":52", await cliente.GetStringAsync("/Home/Corridas?origen=Ciudad de México&destino=Tampico&fecha=2030-02-02"));

        // Otro arranque del sitio lee las ventas del archivo.
        var reiniciado = sitio.WithWebHostBuilder(_ => { }).CreateClient();
        // The second host builds its own Ventas, which loads the file written by the first, so
        // this lookup proves the sale was saved.
        var boleto = await reiniciado.GetFromJsonAsync<BoletoVista>($"/Home/Ticket?numero={venta.Boletos[1]}");
        // The ticket keeps the run's copied data: departure 22:30, price 760, and the date
        // serialized as "2030-02-01".
        Assert.Equal(new BoletoVista(venta.Boletos[1], "Luis Pérez", "Ciudad de México", "Tampico", "2030-02-01", "22:30", 20, 760, "PayPal", false), boleto);
        // An unknown number gets a 404.
        Assert.Equal(HttpStatusCode.NotFound, (await reiniciado.GetAsync("/Home/Ticket?numero=999999")).StatusCode);
    }

    [Fact]
    public async Task Una_compra_aprobada_por_la_pasarela_queda_pagada()
    {
        // Its own Sitio has a separate sales file and SMTP server, and disposing it deletes the
        // file.
        using var otro = new Sitio();
        // The gateway singleton is set to approve before the first request charges.
        otro.Services.GetRequiredService<PasarelaPago>().Aprueba = true;
        var cliente = otro.CreateClient();

        var venta = await (await cliente.PostAsJsonAsync("/Home/Comprar", Compra("MasterCard", 1, "2030-02-01", ("Ana López", 1))))
            .Content.ReadFromJsonAsync<Venta>();

        Assert.True(venta!.Pagado);
        Assert.True((await cliente.GetFromJsonAsync<BoletoVista>($"/Home/Ticket?numero={venta.Boletos[0]}"))!.Pagado);
    }

    [Fact]
    public async Task Las_compras_invalidas_se_rechazan_sin_registrar_nada()
    {
        var cliente = sitio.CreateClient();
        // Takes seat 5 on run 1 so the "ya está ocupado" case has a sold seat to hit.
        await cliente.PostAsJsonAsync("/Home/Comprar", Compra("PayNet", 1, "2030-03-01", ("Ana López", 5)));

        var casos = new (object Compra, string Mensaje)[]
        {
            (Compra("Efectivo", 1, "2030-03-01", ("Luis Pérez", 6)), "Elige un método de pago: MasterCard, PayPal o PayNet."),
            (Compra("PayPal", 99, "2030-03-01", ("Luis Pérez", 6)), "La corrida no existe."),
            (Compra("PayPal", 1, "2030-03-01", ("Luis Pérez", 6), (" ", 7)), "Escribe el nombre de cada pasajero."),
            (Compra("PayPal", 1, "2030-03-01", ("Luis Pérez", 41)), "El asiento 41 no existe."),
            (Compra("PayPal", 1, "2030-03-01", ("Luis Pérez", 5)), "El asiento 5 ya está ocupado."),
            (Compra("PayPal", 1, "2030-03-01", ("Luis Pérez", 6), ("Eva Ruiz", 6)), "El asiento 6 está dos veces en la compra."),
        };
        // Cases run in Vender's check order: payment method, run, blank name, seat range (41
        // exceeds Premier's 40), sold seat, duplicate in the purchase.
        foreach (var (compra, mensaje) in casos)
        {
            var respuesta = await cliente.PostAsJsonAsync("/Home/Comprar", compra);
            Assert.Equal(HttpStatusCode.BadRequest, respuesta.StatusCode);
            Assert.Equal(mensaje, await respuesta.Content.ReadAsStringAsync());
        }

        // Only seat 5 is stored. Even the case with a valid seat 6 before a blank name registered
        // nothing.
        Assert.Contains("\"Ocupados\":[5]", await cliente.GetStringAsync("/Home/Asientos?corrida=1&fecha=2030-03-01"));
    }
}
