/// <summary>
/// Holds forty given names in a public static array shared by all callers; nothing in this class
/// picks or changes an entry.
/// </summary>
public class RandomNamesList
{
    public static string[] names = { "Dylan", "Fernando", "Harold", "Myles", "Noel", "Wallace", "Emmitt", "Moshe", "Arlie", "Willis", "Porter", "Gerry", "Caleb", "Elvis", "Nicholas", "Raymond", "Kurt", "Hai", "Bernardo", "Ian",
                                     "Stacee", "Dollie", "Delora", "Crista", "Tera", "Kristine", "Pearlene", "Kathe", "Shawanda", "Lorelei", "Sherie", "Nicolasa", "Temeka", "Teresita", "Gabrielle", "Mica", "Marybeth", "Leeanne", "Opal", "Lynna"}; 
}
