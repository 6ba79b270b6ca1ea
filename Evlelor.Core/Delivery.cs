/*
 * A delivery option with an id, a name and a price. Two instances count as equal when their Ids
 * match.
 */
namespace Evlelor.Core
{
    public class Delivery
    {
        public Delivery()
        {
        }

        public Delivery(int id, string name, double price)
        {
            this.Id = id;
            this.Name = name;
            this.Price = price;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public double Price { get; set; }

        /// <summary>
        /// Name and Price are ignored, so two objects with the same Id are equal. The exact GetType
        /// check makes a subclass instance unequal even when its Id matches.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {        
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }
            
            if (obj.GetType() != typeof(Delivery))
            {        
                return false;  
            }  

            Delivery delivery=(Delivery)obj;
            
            return this.Id == delivery.Id;
        }

        /// <summary>
        /// Hashes only Id, which matches Equals, so lookups in hashed collections agree with it.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }
    }
}
