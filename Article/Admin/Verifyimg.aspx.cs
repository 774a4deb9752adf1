/*
 * Draws the session's verification code as black text on a white GIF that is sized to fit the
 * text, and sends it as the whole response. A missing or empty code is drawn as "error" instead.
 */
using System;
using System.Drawing;
using System.IO;

namespace Article.Admin
{
	public class VerifyImg : System.Web.UI.Page
	{
		
		public  void Page_Load(object sender, EventArgs e) 
		{
			Bitmap myimg = null;
			Graphics g = null;

			// Get the verification code from a session object
			string verify = (string) Session["verifycode"];
			if (verify == null || verify =="")
			{
				verify = "error";

			}
			try
			{
				// Create the font used to show verify code.
				Font f = new Font("Arial", 10);

				// Create a new bitmap
				myimg = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
				g = Graphics.FromImage(myimg);
				// The 1x1 bitmap only provides a Graphics to measure the text, and is disposed
				// once the size is known.
				SizeF sizef = g.MeasureString(verify, f);
				// Casting to int drops the fractional part, so a width of 38.7 becomes 38.
				int vwidth = (int)sizef.Width ;
				int vheight = (int)sizef.Height;

				g.Dispose();
				myimg.Dispose();

				myimg = new Bitmap(vwidth, vheight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);


				
				g = Graphics.FromImage(myimg);

				// fill image with color
				g.FillRectangle(Brushes.White, 
					new Rectangle(0, 0, vwidth, vheight));
				g.DrawString(verify, f, Brushes.Black, 0, 0);
				f.Dispose();




				MemoryStream ms = new MemoryStream();
				myimg.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);

				Response.ClearContent();
				Response.ContentType = "image/gif";
				Response.BinaryWrite(ms.ToArray());
				Response.End();

			}
			catch (Exception exp)
			{
				// If anything fails, the exception message is sent as text instead of an image.
				Response.Write(exp.Message);

			}
			finally 
			{
				// Releases the bitmap and Graphics that are current when the method ends.
				if(g != null) g.Dispose();
				if(myimg != null) myimg.Dispose();
			}
		}
	}
}
