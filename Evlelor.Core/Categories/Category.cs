/*
 * Plain data for a category, linked to its parent by IdCategoryParent.
 */
namespace Evlelor.Core.Categories
{
    public class Category
    {
        public Category()
        {
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string PictureUrl { get; set; }

        public int IdCategoryParent { get; set; }
    }
}
