/*
 * Sets up navigation. MainPage is the shell's only item and shows at start, and four more pages
 * are registered as routes named after their classes.
 */
using Beldetro.Pages;

namespace Beldetro;

public class AppShell : Shell
{
    public AppShell()
    {
        Items.Add(new ShellContent { ContentTemplate = new DataTemplate(typeof(MainPage)) });

        // Οι σελίδες που ανοίγουν με GoToAsync
        Routing.RegisterRoute(nameof(Trapezi_Page), typeof(Trapezi_Page));
        Routing.RegisterRoute(nameof(TrapeziPayPage), typeof(TrapeziPayPage));
        Routing.RegisterRoute(nameof(Day_Page), typeof(Day_Page));
        Routing.RegisterRoute(nameof(TrapeziOrderPage), typeof(TrapeziOrderPage));
    }
}
