/*
 * Fills the contact form in the browser and submits it. It checks that the page shows its sent
 * message and that the test SMTP server received one mail with the given subject.
 */
using Microsoft.Playwright;

namespace CyteDex.Tests;

[Collection("Navegador")]
public class ContactoNavegadorTests(Navegador navegador)
{
    [Fact]
    public async Task El_formulario_de_contacto_se_envia_desde_la_pagina()
    {
        var pagina = await navegador.Pagina();
        var formulario = pagina.Locator("form.php-email-form");
        await formulario.Locator("#name").FillAsync("Ana López");
        await formulario.Locator("#email").FillAsync("ana@correo.example");
        await formulario.Locator("#subject").FillAsync("Equipaje");
        await formulario.Locator("textarea[name=message]").FillAsync("¿Cuántas maletas puedo llevar?");
        await formulario.GetByText("Enviar Mensaje").ClickAsync();

        await Assertions.Expect(formulario.Locator(".sent-message")).ToBeVisibleAsync();
        // Assert.Single relies on no other test in the Navegador collection sending mail through
        // this shared server.
        Assert.Equal("Equipaje", Assert.Single(navegador.Sitio.Correo.ReceivedEmail).Headers["Subject"]);
    }
}
