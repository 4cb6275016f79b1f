using CyteDex.Models;
using Microsoft.AspNetCore.Mvc;

namespace CyteDex.Controllers;

public class HomeController(Horario horario) : Controller
{
    public IActionResult Index() => View();

    public IActionResult Origenes() =>
        Json(horario.Corridas.Select(c => c.Origen).Distinct().Order());

    public IActionResult Destinos(string? origen) =>
        Json(horario.Corridas.Where(c => origen == null || c.Origen == origen).Select(c => c.Destino).Distinct().Order());

    public IActionResult Corridas(string origen, string destino, DateOnly fecha) =>
        Json(horario.Corridas.Where(c => c.Origen == origen && c.Destino == destino).Select(c => new
        {
            c.Id, c.Salida, c.Duracion, c.Precio, c.Servicio,
            Disponibles = c.Asientos
        }));

    public IActionResult Asientos(int corrida, DateOnly fecha)
    {
        var c = horario.Buscar(corrida);
        if (c == null) return BadRequest("La corrida no existe.");
        return Json(new { c.Pisos, Ocupados = Array.Empty<int>() });
    }
}
