/*
 * Plain DataSet subclass holding the named column tables both builders read.
 */
namespace Vsip.GroveKit
{
    using System.Data;


    public class EntityData : DataSet
    {
        public EntityData()
        {
        }
    }
}
