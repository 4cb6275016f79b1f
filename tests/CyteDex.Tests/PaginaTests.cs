/*
 * Fetches the rendered home page and checks the layout title, the privacy modal and the four
 * forms. Both the contact form, which has its own action, and the newsletter form, which has an
 * empty one, must carry the antiforgery token.
 */
using System.Text.RegularExpressions;

namespace CyteDex.Tests;

public class PaginaTests(Sitio sitio) : IClassFixture<Sitio>
{
    [Fact]
    public async Task La_pagina_se_muestra_dentro_del_layout_con_sus_formularios()
    {
        var html = await sitio.CreateClient().GetStringAsync("/");

        Assert.Contains("<title>Home Page - Transportes Ejemplo</title>", html);
        Assert.Contains("id=\"exampleModal\"", html);
        Assert.Equal(4, Regex.Matches(html, "<form").Count);
        // The contact form's explicit action is the case where the tag helper setup in Program
        // forces the token in.
        Assert.Matches("<form action=\"forms/contact.php\"[^>]*>(?:(?!</form>)[\\s\\S])*__RequestVerificationToken", html);
        Assert.Matches("<form action=\"\" method=\"post\">(?:(?!</form>)[\\s\\S])*__RequestVerificationToken", html);
    }
}
