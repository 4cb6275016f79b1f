/*
 * Opens the chat assistant and checks that pressing send with an empty input adds no message. It
 * then asks for destinations and expects the second message to list seven places in alphabetical
 * order.
 */
using static Microsoft.Playwright.Assertions;

namespace CyteDex.Tests;

[Collection("Navegador")]
public class ChatbotNavegadorTests(Navegador navegador)
{
    [Fact]
    public async Task El_asistente_lista_los_destinos_y_no_envia_un_mensaje_vacio()
    {
        var pagina = await navegador.Pagina();
        await pagina.ClickAsync(".chatbot-boton");
        var mensajes = pagina.Locator(".chatbot-mensaje");

        await pagina.ClickAsync(".chatbot-form button");
        await Expect(mensajes).ToHaveCountAsync(0);

        await pagina.FillAsync(".chatbot-form input", "¿Qué destinos tienen?");
        await pagina.PressAsync(".chatbot-form input", "Enter");
        await Expect(mensajes.Nth(1)).ToHaveTextAsync(
            "Viajamos a: Álamo, Cerro Azul, Ciudad de México, Ciudad del Carmen, Coatzacoalcos, Tampico, Veracruz.");
    }
}
