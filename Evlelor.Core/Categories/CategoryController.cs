/*
 * Reads categories from the SQLite category table, optionally limited to one vendor through the
 * category2vendor link table. GetList builds a SQL string from its filters and passes it, with
 * ReadObject as the row mapper, to DBManager.GetOjectList. GetCategory does the same for one id
 * through DBManager.GetOject. The two-argument GetList hides categories that have no goods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Data.Common;

using Mono.Data.Sqlite;

namespace Evlelor.Core.Categories
{
    public class CategoryController : BuisinessController<Category>
    {
        public static string createTableQuery = "CREATE TABLE category (idCategory integer primary key, idCategoryParent integer, name varchar(255), goodCount integer default 0, orderNumber integer, pictureUrl varchar(255), picture blob, nameIdx varchar(255));";      
        public static string createCategory2VendorTableQuery = "CREATE TABLE category2vendor (idCategory2Vendor integer primary key, idCategory integer, idVendor integer);";

        public CategoryController()
        {
        }

        /// <summary>
        /// With idVendor &gt; 0, only categories linked to that vendor are kept. Parent 0 with
        /// vendor 0 selects top-level categories. A positive parent selects that parent's children.
        /// Parent 0 with a positive vendor applies no parent filter.
        /// </summary>
        public static List<Category> GetList(int idCategoryParent, int idVendor, bool showCategoriesWithoutGoods)
        {
            // distinct drops duplicates that the vendor join can produce when several link rows
            // match.
            string query = "SELECT distinct category.* FROM category";
            if (idVendor > 0)
            {
                query += " INNER JOIN category2vendor c2v on category.idCategory = c2v.idCategory AND c2v.idVendor = " + idVendor;
            }
            // The always-true condition lets every later filter start with AND.
            query += " WHERE 1=1 ";
            if (idCategoryParent == 0 && idVendor == 0)
            {
                query += " AND (idCategoryParent is NULL or idCategoryParent = 0 )";
            }
            else if (idCategoryParent > 0)
            {
                query += " AND idCategoryParent = " + idCategoryParent;
            }
            if (!showCategoriesWithoutGoods)
            {
                // A category is kept when it has goods of its own. It is also kept when it has
                // children and either those children have children or the children hold goods.
                // Example: A has child B, and B holds goods, so A is kept.
                query += " AND (( (select count(*) from category cat where cat.idCategoryParent = category.idCategory)>0  AND ((SELECT COUNT( * ) FROM category cat2 inner join category cat on cat2.idCategoryParent = cat.idCategory WHERE cat.idCategoryParent = category.idCategory) >0 OR ( SELECT COUNT( * ) FROM good inner join category cat on good.idCategory = cat.idCategory WHERE cat.idCategoryParent = category.idCategory ) >0)) OR (select count(*) from good where good.idCategory=category.idCategory)>0) ";
            }
            Console.WriteLine(query);
            return DBManager.GetOjectList<Category>(query, ReadObject);
        }

        /// <summary>
        /// A NULL idCategoryParent reads as an empty string, so IdCategoryParent keeps its default
        /// value.
        /// </summary>
        private static Category ReadObject(DbDataReader reader)
        {
            Category category = new Category();
            category.Id = int.Parse(reader["idCategory"].ToString());
            category.Name = reader["name"].ToString();
            category.PictureUrl = reader["pictureUrl"].ToString();
            if (reader["idCategoryParent"] != null && reader["idCategoryParent"].ToString() != string.Empty)
            {
                category.IdCategoryParent = int.Parse(reader["idCategoryParent"].ToString());
            }
            return category;
        }

        /// <summary>
        /// Passes false, so categories with no goods are left out.
        /// </summary>
        public static List<Category> GetList(int idCategoryParent, int idVendors)
        {
            return GetList(idCategoryParent, idVendors, false);
        }

        public static Category GetCategory(int idCategory)
        {
            string query = "SELECT * FROM category WHERE idCategory=" + idCategory;
            Console.WriteLine(query);
            return DBManager.GetOject<Category>(query, ReadObject);
        }
    }
}
