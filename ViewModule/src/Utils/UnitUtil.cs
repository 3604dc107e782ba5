/*
 * Converts between pixels and millimetres at a given dpi, 300 by default, using 25.4 mm per inch;
 * for example, 25.4 mm at 300 dpi gives 300 pixels.
 */
namespace ViewModule.Utils
{
    public class UnitUtil
    {
        public static double PixelsToMillimeters(double pixels, int dpi = 300)
        {
            return pixels * 25.4 / dpi; // 1英寸=25.4毫米
        }

        public static double MillimetersToPixels(double millimeters, int dpi = 300)
        {
            return millimeters * dpi / 25.4;
        }
    }
    
}
