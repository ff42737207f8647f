/*
 * Two helpers for checking bitmaps by hand: an exact pixel-by-pixel comparison, and a modal window
 * that shows two images side by side.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DrareNo
{
  public static class ImageToolkit
  {
    //               //
    // IMAGE TOOLKIT //
    //               //

    // Compare bitmaps
    public static Boolean CompareImages(Bitmap img1, Bitmap img2)
    {
      // Images of different sizes count as unequal without any pixel being read. Otherwise the
      // first differing pixel returns false, so two equal images cost a GetPixel pair for every
      // pixel.
      if (img1.Width != img2.Width) return false;
      if (img1.Height != img2.Height) return false;
      for (int x = 0; x < img1.Width; x++)
        for (int y = 0; y < img1.Height; y++)
        {
          if (img1.GetPixel(x, y) != img2.GetPixel(x, y))
            return false;
        }
      return true;

    }

    // Show images
    public static void ViewImages(Image img1, Image img2)
    {
      // ShowDialog blocks until the user closes the window, and the using block then disposes the
      // form.
      using (System.Windows.Forms.Form window = new Form())
      {
        window.Size = new Size(300, 200);

        PictureBox pb1 = new PictureBox();
        pb1.Image = img1;
        pb1.Bounds = new Rectangle(0, 0, 128, 128);
        window.Controls.Add(pb1);

        PictureBox pb2 = new PictureBox();
        pb2.Image = img2;
        pb2.Bounds = new Rectangle(150, 0, 128, 128);
        window.Controls.Add(pb2);

        window.ShowDialog();
      }
    }
  } 
}
