/*
 * Stand-in for the ImageCircle plug-in's CircleImage: an Image that carries the border the pages
 * set. There is no renderer here, so nothing draws the circle.
 */
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        public Color BorderColor { get; set; }
        public int BorderThickness { get; set; }
    }
}
