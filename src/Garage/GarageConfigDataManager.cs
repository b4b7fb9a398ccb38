/*
 * Creates one shared GarageConfigDataManager lazily, on the first Instance read. The private
 * constructor builds its GarageConfig, so every caller gets the same config object.
 */
namespace Garage
{
    /// <summary>
    /// Holds the garage config.
    /// </summary>
    public class GarageConfigDataManager
    {
        static GarageConfigDataManager instance;

        GarageConfigDataManager()
        {
            Config = new GarageConfig();
        }

        public static GarageConfigDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GarageConfigDataManager();
                }
                return instance;
            }
        }

        public GarageConfig Config { get; private set; }
    }
}
