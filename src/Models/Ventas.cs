/*
 * Keeps tickets and subscribers in memory, loaded from the JSON file when the singleton is built
 * and rewritten whole by Guardar after every change. Every read and write takes the candado lock,
 * and the changing methods save before releasing it. The controller calls Vender, then charges,
 * then Pagar only on approval.
 */
using System.Text.Json;

namespace CyteDex.Models;

// Boletos vendidos y suscriptores del boletín, en el archivo que nombra el ajuste "Ventas".
public class Ventas
{
    private static readonly string[] MetodosPago = ["MasterCard", "PayPal", "PayNet"];

    private class Archivo
    {
        public List<Boleto> Boletos { get; set; } = [];
        public List<string> Suscriptores { get; set; } = [];
    }

    private readonly string ruta;
    private readonly Archivo datos;
    private readonly Lock candado = new();

    public Ventas(IConfiguration configuracion, IWebHostEnvironment entorno)
    {
        // An absolute "Ventas" setting, as the tests pass, replaces the content root because
        // Path.Combine keeps the later rooted path.
        ruta = Path.Combine(entorno.ContentRootPath, configuracion["Ventas"] ?? "App_Data/ventas.json");
        // A missing file or one holding JSON null starts with no tickets and no subscribers.
        datos = File.Exists(ruta) ? JsonSerializer.Deserialize<Archivo>(File.ReadAllText(ruta)) ?? new() : new();
    }

    public Boleto? Buscar(int numero)
    {
        lock (candado) return datos.Boletos.FirstOrDefault(b => b.Numero == numero);
    }

    public int[] Ocupados(int corrida, DateOnly fecha)
    {
        lock (candado)
            return datos.Boletos.Where(b => b.Corrida == corrida && b.Fecha == fecha).Select(b => b.Asiento).Order().ToArray();
    }

    public void Suscribir(string correo)
    {
        lock (candado)
        {
            // Duplicates are matched ignoring case, so "ANA@x" after "ana@x" is dropped and the
            // first spelling stays.
            if (datos.Suscriptores.Contains(correo, StringComparer.OrdinalIgnoreCase)) return;
            datos.Suscriptores.Add(correo);
            Guardar();
        }
    }

    // Registra un boleto por pasajero y viaje, o devuelve por qué se rechaza la compra.
    public string? Vender(Compra compra, Horario horario, out List<Boleto> boletos)
    {
        boletos = [];
        // Any other method string, including an empty one, is rejected before the lock is taken.
        if (!MetodosPago.Contains(compra.MetodoPago)) return "Elige un método de pago: MasterCard, PayPal o PayNet.";
        lock (candado)
        {
            // Tracks (run, date, seat) within this purchase, because ocupados only knows seats
            // already stored. A round trip on the same run and date asking seat 6 twice is caught
            // here.
            var pedidos = new HashSet<(int, DateOnly, int)>();
            foreach (var viaje in compra.Viajes)
            {
                var corrida = horario.Buscar(viaje.Corrida);
                if (corrida == null) return "La corrida no existe.";
                var ocupados = Ocupados(viaje.Corrida, viaje.Fecha);
                foreach (var pasajero in viaje.Pasajeros)
                {
                    if (string.IsNullOrWhiteSpace(pasajero.Nombre)) return "Escribe el nombre de cada pasajero.";
                    // Seats are numbered 1 to the run's total: 40 for Premier, 52 for Plus, so 41
                    // on a Premier run fails.
                    if (pasajero.Asiento < 1 || pasajero.Asiento > corrida.Asientos) return $"El asiento {pasajero.Asiento} no existe.";
                    if (ocupados.Contains(pasajero.Asiento)) return $"El asiento {pasajero.Asiento} ya está ocupado.";
                    if (!pedidos.Add((corrida.Id, viaje.Fecha, pasajero.Asiento))) return $"El asiento {pasajero.Asiento} está dos veces en la compra.";
                    boletos.Add(new Boleto
                    {
                        Corrida = corrida.Id, Origen = corrida.Origen, Destino = corrida.Destino, Fecha = viaje.Fecha,
                        Salida = corrida.Salida, Pasajero = pasajero.Nombre.Trim(), Asiento = pasajero.Asiento,
                        Precio = corrida.Precio, MetodoPago = compra.MetodoPago
                    });
                }
            }
            // Numbers continue from the stored count. With 3 tickets stored, a two-ticket purchase
            // gets 100004 and 100005.
            var numero = 100001 + datos.Boletos.Count;
            foreach (var boleto in boletos) boleto.Numero = numero++;
            datos.Boletos.AddRange(boletos);
            Guardar();
        }
        return null;
    }

    public void Pagar(List<Boleto> boletos)
    {
        lock (candado)
        {
            // These are the same objects Vender added to datos.Boletos, so marking them updates
            // the stored tickets before saving.
            boletos.ForEach(b => b.Pagado = true);
            Guardar();
        }
    }

    private void Guardar()
    {
        // Creates the folder first so a configured path in a new directory can be written.
        Directory.CreateDirectory(Path.GetDirectoryName(ruta)!);
        File.WriteAllText(ruta, JsonSerializer.Serialize(datos));
    }
}
