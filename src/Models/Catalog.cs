namespace Beldetro.Models;

// Ο κατάλογος όπως τον στέλνει το backend (getCatalog.php) και όπως αποθηκεύεται τοπικά.

public class AnoteriKatigoria
{
    [SQLite.PrimaryKey] public int id { get; set; }
    public string onoma { get; set; }
}

public class Katigoria
{
    [SQLite.PrimaryKey] public int id { get; set; }
    public int anoteri_id { get; set; }
    public string onoma { get; set; }
}

public class MenuItem
{
    [SQLite.PrimaryKey] public int id { get; set; }
    public int katigoria_id { get; set; }
    public int kod { get; set; }
    public string onoma { get; set; }
    // Stored as sent, e.g. "3.50"; TrapeziOrderViewModel parses it with the invariant culture.
    public string timi { get; set; }

    public string KodOnoma => $"{kod} - {onoma}";
}

public class CatalogResponse
{
    public List<AnoteriKatigoria> anoteres { get; set; } = [];
    public List<Katigoria> katigories { get; set; } = [];
    public List<MenuItem> menuitems { get; set; } = [];
}
