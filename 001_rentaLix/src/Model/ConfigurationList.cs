/*
 * Pairs a configuration name with its custom-config index.
 */
namespace rentaLix.Model
{
    public class ConfigurationList
    {
        public string ConfigurationName { get; set; }
        public int DeviceCustomConfig_Idx { get; set; }
    }
}
