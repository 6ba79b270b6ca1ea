/*
 * A generic list adapter that inflates one cell layout per row and leaves binding of each item to
 * the subclass's SetObject. The backing list is swapped on the UI thread and the list view is then
 * notified. Because of this, the context passed in must be an Activity.
 */
using System;
using Android.Content;
using System.Collections.Generic;
using Android.Views;
using Java.Lang;
using Android.Widget;
using Android.App;
namespace Evlelor.Core
{
	public abstract class CustomAdapter<T> : BaseAdapter <T>
	{
		protected Context context;
		private int cellViewResourceLayout;

		public abstract void SetObject (View view, T obj);

		/// <summary>
		/// Starts empty, so Count is 0 until SetObjectList runs.
		/// </summary>
		private System.Collections.Generic.List<T> objectList = new List<T>(0);

		public CustomAdapter(Context context, int cellViewResourceLayout)
		{
			this.context = context;
			this.cellViewResourceLayout = cellViewResourceLayout;
		}

		public void SetObjectList(System.Collections.Generic.List<T> goodList)
		{
			(context as Activity).RunOnUiThread(() => { objectList = goodList; this.NotifyDataSetChanged (); });
		}
		
		public override long GetItemId (int position)
		{
			// Ids come from the item's hash code, so equal items share an id.
			return this[position].GetHashCode();
		}
		
		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			View v = null;
			// Recycled views are bound again rather than inflated again, so SetObject must set
			// every field of the cell.
			if (convertView == null)
			{
				v = (context as Activity).LayoutInflater.Inflate (cellViewResourceLayout, parent, false);
			}
			else 
			{
				v = convertView;
			}

			T obj = objectList[position];
			SetObject(v, obj);

			return v;
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return base.GetItem(position);
		}

		public override int Count 
		{
			get { 
			return objectList.Count;
			}
		}

		public override T this[int position]  
		{
			get
			{
				return objectList[position];
			}
		}
	}
}
