/*
 * Holds a car's series id, VIN and number, and stamps each new instance with the next value of a
 * static counter. Equality and hashing include that stamp, so two cars built separately differ
 * unless currentIndex is reassigned.
 */
using System;
using System.Json;


namespace Evlelor.Core
{
	public class Car
	{
		private static int index = 0;
		public int currentIndex;
			
		public Car () {
			// The first car gets 1, the second 2, and so on for the life of the process.
			index = index + 1;
			this.currentIndex = index;
		}


		public int CarSeriesId {get; set; }

		public String CarVIN { get; set; }

		public String Number { get; set; }
		
		
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			if (obj.GetType() != typeof(Car))
				return false;

			Car a = (Car)obj;
			return this.currentIndex == a.currentIndex
				&& this.CarSeriesId == a.CarSeriesId 
					&& this.CarVIN == a.CarVIN 
					&& this.Number==a.Number;
		}

		public override int GetHashCode()
		{
			return this.currentIndex.GetHashCode()
				^ this.CarSeriesId.GetHashCode()
				^ (this.CarVIN != null ? this.CarVIN.GetHashCode():0)
				^ (this.Number != null ? this.Number.GetHashCode():0);
		}

	}
}
