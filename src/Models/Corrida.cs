namespace CyteDex.Models;

public class Corrida
{
    public int Id { get; set; }
    public string Origen { get; set; } = "";
    public string Destino { get; set; } = "";
    public string Salida { get; set; } = "";
    public int Duracion { get; set; }
    public decimal Precio { get; set; }
    public string Servicio { get; set; } = "";

    // Premier: un piso de 40 asientos. Plus: dos pisos, 12 abajo y 40 arriba, numerados seguidos desde 1.
    public int[] Pisos => Servicio == "Plus" ? [12, 40] : [40];

    public int Asientos => Pisos.Sum();
}
