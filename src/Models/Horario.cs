/*
 * Loads the runs from App_Data/corridas.json once, when the singleton is built; a JSON null gives
 * an empty list.
 */
using System.Text.Json;

namespace CyteDex.Models;

public class Horario
{
    public IReadOnlyList<Corrida> Corridas { get; }

    public Horario(IWebHostEnvironment entorno)
    {
        var ruta = Path.Combine(entorno.ContentRootPath, "App_Data", "corridas.json");
        Corridas = JsonSerializer.Deserialize<List<Corrida>>(File.ReadAllText(ruta)) ?? [];
    }

    /// <summary>
    /// Returns null for an unknown id, which callers turn into "La corrida no existe."
    /// </summary>
    public Corrida? Buscar(int id) => Corridas.FirstOrDefault(c => c.Id == id);
}
