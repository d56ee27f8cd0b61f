/*
 * Adds a default configuration id and a tag-saving flag on top of BaseModel.
 */
namespace rentaLix.Model
{
    public class HomeDefaultConfig : BaseModel
    {
        public int DefaultConfigID { get; set; }

        public bool SaveTag { get; set; }
    }
}
