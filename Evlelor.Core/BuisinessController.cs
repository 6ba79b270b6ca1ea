/*
 * Empty generic base class with a protected constructor, which CategoryController extends.
 */
using System.Json;

using Mono.Data.Sqlite;

namespace Evlelor.Core
{
    public abstract class BuisinessController<T>
    {
        protected BuisinessController()
        {
        }               
    }
}
