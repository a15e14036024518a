/*
 * Loads the logo from the application's startup folder, trying logo.png and then logo.bmp, and
 * returns null when neither can be read.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ALDATEC {
    class ApplicationUtils {
        public static System.Drawing.Image LoadLogo() {
            System.Drawing.Image logo = LoadImage("logo.png");
            // Null means the PNG was missing or unreadable, so the BMP is tried next.
            if (logo != null) return logo;
            return LoadImage("logo.bmp");
        }

        private static System.Drawing.Image LoadImage(string filename) {
            System.Drawing.Image image;
            // A missing file or folder, a bad path or unreadable image data gives null; other
            // exceptions still propagate.
            try {
                image = System.Drawing.Image.FromFile(Path.Combine(Application.StartupPath, filename));
            } catch (ArgumentException) {
                image = null;
            } catch (FileNotFoundException) {
                image = null;
            } catch (OutOfMemoryException) {
                image = null;
            } catch (DirectoryNotFoundException) {
                image = null;
            }
            return image;
        }
    }
}
