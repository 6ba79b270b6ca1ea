/*
 * Lays out a list of objects as a horizontally scrolling grid of inflated cell views, filled
 * column by column. Initialize stores the cell layout, the two callbacks and the row height, and
 * it must run before SetObjectList, because SetObjectList calls the bind callback for every item
 * and hooks each cell's click to the selection callback. Each SetObjectList call removes the
 * previous views and rebuilds the whole grid from the new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;
using Java.Lang;
using Android.Util;
using Android.Graphics;

namespace Evlelor.App
{
	public class CustomHorisontalScrollGridView : HorizontalScrollView
	{		
		private List<object> objectList;
		private int cellViewResourceLayout;

		private OnCellSelectedDelegate onCellSelectedHandler;
		private SetObjectDelegate setObjectHandler;

		public delegate void OnCellSelectedDelegate(View v, int index);
		public delegate void SetObjectDelegate(View v, object obj);

		private int rowHeightDp;
		/// <summary>
		/// Starts at one row. When a later call has no positive row height, the last computed value
		/// is kept.
		/// </summary>
		private int rowNumber = 1;
		public CustomHorisontalScrollGridView (Context context, IAttributeSet attrs) :
			base(context, attrs)
		{
		}
		
		public CustomHorisontalScrollGridView (Context context, IAttributeSet attrs, int defStyle) :
			base(context, attrs, defStyle)
		{
		}
		
		public CustomHorisontalScrollGridView (Context context) : base (context)
		{
		}
		
		protected CustomHorisontalScrollGridView (IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
		
		public void Initialize(int cellViewResourceLayout, OnCellSelectedDelegate onCellSelectedHandler, SetObjectDelegate setObjectHandler, int rowHeightDp)
		{
			this.cellViewResourceLayout = cellViewResourceLayout;
			this.onCellSelectedHandler = onCellSelectedHandler;
			this.setObjectHandler = setObjectHandler;
			this.rowHeightDp = rowHeightDp;
		}
		
		public void SetObjectList(List<object> objectList)
		{
			this.objectList = objectList;

			// Old cells are removed before the empty check, so passing an empty list clears the
			// grid.
			this.RemoveAllViews();

			if (objectList == null || objectList.Count == 0)
				return;

			LinearLayout mainLayout = new LinearLayout(this.Context);
	        mainLayout.Orientation = Orientation.Horizontal;

			// With no positive row height, the grid keeps the current rowNumber instead of fitting
			// rows to the height.
			if (rowHeightDp > 0)
			{
				double rowHeight = TypedValue.ApplyDimension (ComplexUnitType.Dip, rowHeightDp, this.Resources.DisplayMetrics);
				// Rows are as many as fit in the current pixel height. Before layout, Height is 0,
				// and Max keeps at least one row.
				rowNumber =  System.Math.Max(1,(int)(this.Height/rowHeight));
			}

			// For example, 7 items and 3 rows give Ceiling(7/3) = 3 columns.
			int columnNumber = Convert.ToInt32(System.Math.Ceiling(1.0*objectList.Count/rowNumber));
			for (int i=0;i<columnNumber;i++)
			{
				LinearLayout columnLayout = new LinearLayout(this.Context);
				columnLayout.Orientation = Orientation.Vertical;
				for (int j=0;j<rowNumber;j++)
				{
					// The index runs column-major. With 3 rows, column 2 holds only index 6, since
					// 7 and 8 are past the end of the list.
					int index = i*rowNumber + j;
					if (index < objectList.Count) 
					{
						LayoutInflater inflater =  (LayoutInflater)this.Context.GetSystemService(Context.LayoutInflaterService);
						View v = inflater.Inflate(cellViewResourceLayout, null);
						setObjectHandler(v, objectList[index]);
						// index is declared inside the loop, so each handler captures its own
						// cell's position rather than the last one.
						v.Click += (sender, e) => {
							this.onCellSelectedHandler(v, index);
						};
						columnLayout.AddView(v);
					}
				}
				mainLayout.AddView (columnLayout, new LinearLayout.LayoutParams (LayoutParams.WrapContent, LayoutParams.FillParent));
			}

			this.AddView (mainLayout, new LinearLayout.LayoutParams (LayoutParams.FillParent, LayoutParams.FillParent));
		}
	}

}
