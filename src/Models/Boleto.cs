/*
 * One sold seat, copying the run's origin, destination, departure time and price at sale time so
 * later schedule changes don't alter it.
 */
namespace CyteDex.Models;

public class Boleto
{
    public int Numero { get; set; }
    public int Corrida { get; set; }
    public string Origen { get; set; } = "";
    public string Destino { get; set; } = "";
    public DateOnly Fecha { get; set; }
    public string Salida { get; set; } = "";
    public string Pasajero { get; set; } = "";
    public int Asiento { get; set; }
    public decimal Precio { get; set; }
    public string MetodoPago { get; set; } = "";
    public bool Pagado { get; set; }
}
