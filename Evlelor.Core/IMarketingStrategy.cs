/*
 * Offers a store review prompt when the app's constants enable it. Start continues only when
 * "show_review" parses to 1. It then reads "review_data" as JSON holding the title, message,
 * button labels and a minimum grade. When the grade is high enough, it calls the subclass's
 * GoToStore with an empty destination. Any exception from parsing or reading the JSON is logged
 * and swallowed.
 */
using System;
using System.Json;

namespace Evlelor.Core
{
	public abstract class IMarketingStrategy
	{
		#region Abstract methods
		protected abstract void GoToStore (string titleText, string messageText, string okButton, string cancelButton, string destStr);

		#endregion



		protected IMarketingStrategy ()
		{

		}	

		public void Start (int currentGrade)
		{
			string review_info = Constants.GetStringConstant ("show_review");    
			Console.WriteLine(review_info);
			int showReview;
			if (review_info != null && 
			    review_info.Length > 0 &&
			    int.TryParse (review_info, out showReview) &&
			    showReview == 1) {
				review_info = Constants.GetStringConstant ("review_data"); 
				if (review_info != null) {
					try {
                        Console.WriteLine("5");
						var tmpData = (JsonObject)JsonValue.Parse (review_info);

						if (tmpData != null) {
							string title = (string)tmpData ["title"];
							string message = (string)tmpData ["message"];
							string okBut = (string)tmpData ["ok"];
							string cancelBut = (string)tmpData ["cancel"];
							int minPointForShow;
							// An unparsable from_point leaves the minimum at 0; with "3", grade 2
							// shows nothing and grade 3 shows the prompt.
							int.TryParse ((string)tmpData ["from_point"], out minPointForShow);
							if (currentGrade >= minPointForShow) {
								GoToStore (title, message, okBut, cancelBut, string.Empty);
							}
						}
					} catch (Exception ex) {
						Console.WriteLine (ex.Message);
					}
				}
			}

		}	
	}
}
