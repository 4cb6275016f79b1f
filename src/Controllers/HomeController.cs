/*
 * Serves the home page and the JSON endpoints behind its booking flow: origins, destinations, runs
 * with free seats, seat maps, purchases and ticket lookup, plus the newsletter and contact forms.
 * Schedule data comes from Horario and sales state from Ventas. Comprar registers the tickets with
 * Ventas before charging through PasarelaPago, so the seats are held whatever the payment result.
 */
using System.Net.Mail;
using CyteDex.Models;
using Microsoft.AspNetCore.Mvc;

namespace CyteDex.Controllers;

public class HomeController(Horario horario, Ventas ventas, PasarelaPago pasarela, IConfiguration configuracion) : Controller
{
    public IActionResult Index() => View();

    [HttpPost, ValidateAntiForgeryToken]
    public IActionResult Index(string? email)
    {
        // A blank or missing email just redisplays the page. Trimming makes " ana@x " and "ana@x"
        // the same subscriber.
        if (!string.IsNullOrWhiteSpace(email)) ventas.Suscribir(email.Trim());
        return View();
    }

    [HttpPost("forms/contact.php"), ValidateAntiForgeryToken]
    public IActionResult Contacto(string name, string email, string subject, string message)
    {
        try
        {
            // The port defaults to 2525 when Correo:Puerto is unset. A malformed sender address or
            // an unreachable server lands in the catch below, which turns it into a 400 with a
            // fixed message.
            using var smtp = new SmtpClient(configuracion["Correo:Servidor"], configuracion.GetValue("Correo:Puerto", 2525));
            smtp.Send(new MailMessage(new MailAddress(email, name), new MailAddress(configuracion["Correo:Destinatario"]!))
            {
                Subject = subject,
                Body = message
            });
            return Content("OK");
        }
        catch (Exception e) when (e is SmtpException or FormatException or ArgumentException)
        {
            return BadRequest("No se pudo enviar el mensaje. Inténtalo más tarde.");
        }
    }

    public IActionResult Origenes() =>
        Json(horario.Corridas.Select(c => c.Origen).Distinct().Order());

    public IActionResult Destinos(string? origen) =>
        Json(horario.Corridas.Where(c => origen == null || c.Origen == origen).Select(c => c.Destino).Distinct().Order());

    /// <summary>
    /// Disponibles is capacity minus the tickets sold for that run on that date. For example, a
    /// Plus run (52 seats) with seats 3 and 20 sold shows 50. A route with no runs yields an empty
    /// array.
    /// </summary>
    public IActionResult Corridas(string origen, string destino, DateOnly fecha) =>
        Json(horario.Corridas.Where(c => c.Origen == origen && c.Destino == destino).Select(c => new
        {
            c.Id, c.Salida, c.Duracion, c.Precio, c.Servicio,
            Disponibles = c.Asientos - ventas.Ocupados(c.Id, fecha).Length
        }));

    public IActionResult Asientos(int corrida, DateOnly fecha)
    {
        var c = horario.Buscar(corrida);
        if (c == null) return BadRequest("La corrida no existe.");
        return Json(new { c.Pisos, Ocupados = ventas.Ocupados(corrida, fecha) });
    }

    [HttpPost]
    public IActionResult Comprar([FromBody] Compra compra)
    {
        // Vender checks the whole purchase before storing anything. On error nothing is registered
        // and its message goes back as plain 400 text.
        var error = ventas.Vender(compra, horario, out var boletos);
        if (error != null) return BadRequest(error);
        var total = boletos.Sum(b => b.Precio);
        // The payment reference is the ticket numbers joined by commas, e.g. "100001,100002".
        var pagado = pasarela.Cobrar(compra.MetodoPago, total, string.Join(",", boletos.Select(b => b.Numero)));
        // When the charge is not approved the tickets stay stored with Pagado false and still
        // occupy their seats.
        if (pagado) ventas.Pagar(boletos);
        return Json(new { Boletos = boletos.Select(b => b.Numero), Total = total, Pagado = pagado });
    }

    public IActionResult Ticket(int numero)
    {
        var boleto = ventas.Buscar(numero);
        if (boleto == null) return NotFound("No hay ningún boleto con ese número.");
        return Json(boleto);
    }
}
