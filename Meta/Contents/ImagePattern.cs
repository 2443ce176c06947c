/*
 * Draws an image into a target rectangle using the placement fields inherited from Pattern. The
 * placement can centre the image or measure it from the right or bottom edge. Pixels of the
 * ColorKey colour, and pure opaque green, become transparent. The whole image is faded by a factor
 * of Alpha/10.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Meta.Contents
{
	public class ImagePattern:Pattern
	{
		private Color color=Color.Red;

		
		private Image image;
		public Image Image
		{
			get
			{
				return image;
			}
			set
			{
				image=value;
				// Assigning an image also copies its pixel size into Width and Height.
				Width=image.Width;
				Height=image.Height;
			}
		}

		public Color ColorKey
		{
			get{return color;}
			set{color=value;}
		}

		public override void Draw(Graphics g,Rectangle rect)
		{
			try
			{
				// The value -1 means "take the image's size" and is stored back into the field,
				// while 0 uses the image's size for this draw only.
				if(_width==-1)_width=image.Width;
				if(_height==-1)_height=image.Height;
				int width=_width==0?image.Width:_width;
				int height=_height==0?image.Height:_height;
				int left=_left,top=_top;

				if(_center)
				{
					left=(rect.Width-width)/2;
				}
				else if(left<0)
				{
					// A negative left is measured from the right edge: with a rect width of 200,
					// _left -10 and width 50, left is 140.
					left=rect.Width+_left-width;
				}

				if(_middle)
				{
					top=(rect.Height-height)/2;
				}
				else if(_top<0)
				{
					// A negative top is measured from the bottom edge in the same way.
					top=rect.Height+top-height;
				}
				
				Rectangle destRect=new Rectangle(left,top,width,height);
				ImageAttributes attributes=new ImageAttributes();
				attributes.SetColorKey(color,color,ColorAdjustType.Bitmap);
				ColorMap map=new ColorMap();
				map.OldColor=Color.FromArgb(255,0,255,0);
				map.NewColor=Color.FromArgb(0,0,0,0);
				attributes.SetRemapTable(new ColorMap[]{map},ColorAdjustType.Bitmap);

				// Only the alpha row is scaled: an Alpha of 5 multiplies every pixel's alpha by
				// 0.5, and 10 leaves it unchanged.
				float[][] array=new float[][]{
											 new float[]{1.0f,0,0,0,0},
											 new float[]{0,1.0f,0,0,0},
											 new float[]{0,0,1.0f,0,0},
											 new float[]{0,0,0,(float)Alpha/10,0},
											 new float[]{0,0,0,0,1.0f}
										 };
				ColorMatrix matrix=new ColorMatrix(array);
				attributes.SetColorMatrix(matrix,ColorMatrixFlag.Default,ColorAdjustType.Bitmap);
				
				g.DrawImage(image,destRect,0,0,image.Width,image.Height,GraphicsUnit.Pixel,attributes);
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
	}
}
