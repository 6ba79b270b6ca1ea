/*
 * Plain data holding a vendor's Id and Name.
 */
namespace Evlelor.Core
{
    public class Vendor
    {
        public Vendor()
        {
        }

        public int Id { get; set; }

        public string Name { get; set; }
    }
}
