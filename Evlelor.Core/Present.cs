/*
 * Data holder for a present or discount offer, with texts, an integer price and two picture URLs;
 * current_type says which of the two kinds it is.
 */
namespace Evlelor.Core
{
	public class Present
	{
	
		public int IdPresent{ get; set; }

		public string name{get;set;}

		public string description_short{get;set;}

		public string description_full{get;set;}
    
		public int price { get; set; }

		public string picture_list_url {get; set; }

		public string picture_background_url {get; set; }

		public PresentType current_type { get; set; }

		public Present()
        {
            
        }

		/// <summary>
		/// Explicit values 0 and 1 keep each kind's number fixed if members are reordered.
		/// </summary>
		public enum PresentType
		{
			PRESENT = 0,
			DISCOUNT = 1
		}
	}
}
