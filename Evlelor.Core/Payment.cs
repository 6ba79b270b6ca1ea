/*
 * Plain data holding a payment's Id and Name.
 */
namespace Evlelor.Core
{
	public class Payment
	{
		public Payment ()
		{
		}

		public int Id { get; set; }

		public string Name { get; set; }
	}
}
