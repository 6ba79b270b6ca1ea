/*
 * Describes one purchasable variant of a Good, with its own name, price and option map. A nested
 * Option type carries a selectable option value, and Option equality and hashing use only its Id.
 */
using System;
using System.Collections.Generic;

namespace Evlelor.Core.Goods
{
	public class GoodVariant
	{
		

		public GoodVariant ()
		{
		}

		/// <summary>
		/// Starts unsaved with id 0 and takes the good's price; good must not be null.
		/// </summary>
		public GoodVariant (Good good) {
			Id = 0;
			Good = good;
			Name = string.Empty;
			Price = good.Price;
			VariantOptions = new Dictionary<String, String> ();
		}

		public int Id
		{ get; set; } 
		public Good Good
		{ get; set; } 
		public string Name
		{ get; set; } 
		public double Price
		{ get; set; } 
		public Dictionary<String, String> VariantOptions
		{ get; set; } 


		/// <summary>
		/// Created empty on first request and kept for the process; callers fill it through the
		/// returned reference.
		/// </summary>
		private static Dictionary<string, string> optionNames;

		public static Dictionary<string, string> GetOptionNames() {
			if (optionNames != null) {
				return optionNames;
			}

			optionNames = new Dictionary<string, string> ();

			return optionNames;
		}

		public class Option {
			public Option() {
			}

			public Option(String key, int id, string name) {
				this.Key = key;
				this.Id = id;
				this.Name = name;
			}

			public String Key { get;  set; }

			public int Id { get;  set; }

			public string Name { get;  set; }

			public override bool Equals(object obj)
			{
				if (obj == null)
					return false;
				if (ReferenceEquals(this, obj))
					return true;
				if (obj.GetType() != typeof(Option))
					return false;
				Option a = (Option)obj;
				return this.Id == a.Id;
			}

			public override int GetHashCode()
			{
				return this.Id.GetHashCode();
			}

		}

	}
}
