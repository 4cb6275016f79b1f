// Stand-in for the card / PayPal / PayNet payment gateway, a billing service that is not rebuilt here.
// It charges nothing and always answers unpaid; only a test's own code may set Aprueba.
namespace CyteDex;

public class PasarelaPago
{
    public bool Aprueba { get; set; }

    public bool Cobrar(string metodoPago, decimal total, string referencia) => Aprueba;
}
