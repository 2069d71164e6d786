/*
 * Converts a color to gray as a weighted sum of its red, green and blue channels, using one of
 * three fixed weight sets chosen by the enum; alpha is kept.
 */
using UnityEngine;

public class ColorUtils {
    public enum GrayscaleType : int {
        LUMINANCE = 0,
        STANDARD = 1,
        EQUAL = 2
    	// extendable
    }
    
    /// <summary>
    /// Each weight set sums to about one, so channels in 0 to 1 give a gray in 0 to 1; pure green
    /// with these weights gives 0.7152.
    /// </summary>
    private static Vector3 LUMINANCE_RGB_WEIGHTS = new Vector3(0.2126f, 0.7152f, 0.0722f);
    private static Vector3 STANDARD_RGB_WEIGHTS = new Vector3(0.3f, 0.59f, 0.11f);
    private static Vector3 EQUAL_RGB_WEIGHTS = new Vector3(0.33333334f, 0.33333334f, 0.33333334f);
    
    public static Color ToGrayscale(Color c, GrayscaleType type) {
        float grayscale;
        if (type == GrayscaleType.LUMINANCE) {
            grayscale = c.r * LUMINANCE_RGB_WEIGHTS.x + c.g * LUMINANCE_RGB_WEIGHTS.y + c.b * LUMINANCE_RGB_WEIGHTS.z;
        } else if (type == GrayscaleType.STANDARD) {
            grayscale = c.r * STANDARD_RGB_WEIGHTS.x + c.g * STANDARD_RGB_WEIGHTS.y + c.b * STANDARD_RGB_WEIGHTS.z;
        } else {
            grayscale = c.r * EQUAL_RGB_WEIGHTS.x + c.g * EQUAL_RGB_WEIGHTS.y + c.b * EQUAL_RGB_WEIGHTS.z;
        }
        return new Color(grayscale, grayscale, grayscale, c.a);
    }
}
