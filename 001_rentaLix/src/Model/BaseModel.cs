using Prism.Mvvm;

namespace rentaLix.Model
{
    /// <summary>
    /// Base of the bindable models and request bodies; CreatedBy is the id of the user sending it.
    /// </summary>
    public class BaseModel : BindableBase
    {
        public int CreatedBy { get; set; }
    }
}
