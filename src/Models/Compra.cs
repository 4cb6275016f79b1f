/*
 * Request body for Comprar: one payment method for all trips, each trip a run and date with named
 * passengers and seat numbers.
 */
namespace CyteDex.Models;

public class Compra
{
    public string MetodoPago { get; set; } = "";
    public List<Viaje> Viajes { get; set; } = [];
}

public class Viaje
{
    public int Corrida { get; set; }
    public DateOnly Fecha { get; set; }
    public List<Pasajero> Pasajeros { get; set; } = [];
}

public class Pasajero
{
    public string Nombre { get; set; } = "";
    public int Asiento { get; set; }
}
