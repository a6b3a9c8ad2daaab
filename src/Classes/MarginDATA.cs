/*
 * Holds page margin values; top, bottom, left and right default to 1, and gutter to 0.
 */
namespace ActiveReports_Viewer.Classes
{
    public class MarginDATA
    {
        public float gutter;
        public float top = 1;
        public float bottom = 1;
        public float left = 1;
        public float right = 1;
    }
}
