/*
 * TextView that draws its text turned 90 degrees counter-clockwise, so it reads from bottom to
 * top. Measuring is done by the base TextView with the width and height specs swapped, and then
 * the results are swapped back. Drawing sets up the paint from the view's own text settings,
 * rotates the canvas, and draws the text layout.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Text;

namespace Evlelor.App
{
    public class VerticalTextView : TextView
    {
        private int _height;
        private int _width;
        private Rect _bounds = new Rect();

	    public VerticalTextView (Context context) : base(context) {
            Initialize();
        }
        
		public VerticalTextView (Context context, IAttributeSet attrs) : base(context, attrs) {
            Initialize();
        }
        
		public VerticalTextView (Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
            Initialize();
        }

        private void Initialize()
        {
        }

		/// <summary>
		/// This overrides the measured size directly. A later measure pass replaces it.
		/// </summary>
		public void UpdateSize(int width, int height) {
			SetMeasuredDimension(width, height);
		}

        protected override void OnDraw(Canvas canvas)
        {
			Paint drawablePaint = this.Paint;
			drawablePaint.SetStyle(Android.Graphics.Paint.Style.Fill);

			// Set Paint Attributes:
			drawablePaint.Color = new Color(CurrentTextColor);
			drawablePaint.SetTypeface(this.Typeface);
			drawablePaint.DrawableState = GetDrawableState();	// IList<int>
			drawablePaint.TextSize = this.TextSize;

			canvas.Save();

			// The canvas is moved to the bottom-left corner and turned -90 degrees, so the text
			// baseline runs up the view. The padding offsets are then applied in the rotated
			// frame.
			canvas.Translate(0f, this.Height);
			canvas.Rotate(-90f);
			canvas.Translate(this.CompoundPaddingLeft, this.ExtendedPaddingTop);
			this.Layout.Draw(canvas);
			canvas.Restore();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The text is measured as if the view were lying on its side: the height is used as
            // the width and the width as the height. For a 40 by 200 box, the base measures a 200
            // by 40 text, and the next line reports 40 by 200.
            base.OnMeasure(heightMeasureSpec, widthMeasureSpec);

			SetMeasuredDimension(MeasuredHeight, MeasuredWidth);
        }
    }
}
