/*
 * Starts the MVC site. JSON keeps C# property names unchanged, every form tag helper emits the
 * antiforgery token, and the schedule, sales store and payment gateway are single shared instances
 * for the process.
 */
using CyteDex.Models;
using Microsoft.AspNetCore.Mvc.TagHelpers;

namespace CyteDex;

public class Program
{
    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        // A null naming policy keeps PascalCase names such as Disponibles and Ocupados, which the
        // tests match literally.
        builder.Services.AddControllersWithViews()
            .AddJsonOptions(o => o.JsonSerializerOptions.PropertyNamingPolicy = null)
            // FormTagHelper omite el token cuando el formulario trae su propia action, como el de contacto.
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
