using CyteDex.Models;
using Microsoft.AspNetCore.Mvc.TagHelpers;

namespace CyteDex;

public class Program
{
    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddControllersWithViews()
            .AddJsonOptions(o => o.JsonSerializerOptions.PropertyNamingPolicy = null)
            // FormTagHelper leaves out the token when a form names its own action, as the contact form does.
            .InitializeTagHelper<FormTagHelper>((form, _) => form.Antiforgery = true);
        builder.Services.AddSingleton<Horario>();
        builder.Services.AddSingleton<Ventas>();
        builder.Services.AddSingleton<PasarelaPago>();

        var app = builder.Build();
        app.UseStaticFiles();
        app.UseRouting();
        app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");
        app.Run();
    }
}
