/*
 * An Entry that carries the border the pages set; each platform's renderer draws it.
 */
using Xamarin.Forms;

namespace OrganicFollowers.CustomRenderers
{
    public class CustomEntry : Entry
    {
        public int CornerRadius { get; set; }
        public bool IsCurvedCornersEnabled { get; set; }
        public Color BorderColor { get; set; }
        public int BorderWidth { get; set; }
    }
}
