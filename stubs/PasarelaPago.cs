// Sustituto de la pasarela de pago (MasterCard, PayPal, PayNet), un servicio de cobro que aquí no existe.
// No cobra nada y siempre responde que el pago no se hizo; solo una prueba puede poner Aprueba.
namespace CyteDex;

public class PasarelaPago
{
    public bool Aprueba { get; set; }

    public bool Cobrar(string metodoPago, decimal total, string referencia) => Aprueba;
}
