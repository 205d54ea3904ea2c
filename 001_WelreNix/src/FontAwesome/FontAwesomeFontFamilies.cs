/*
 * Holds one font reference string: file name and family joined by '#'.
 */
namespace FontAwesome
{
    public static class FontAwesomeFontFamilies
    {
        public const string Solid = "fa-solid-900.ttf#Font Awesome 5 Free Solid";
    }
}
