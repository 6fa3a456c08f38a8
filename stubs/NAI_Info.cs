// Stand-in for the NAI profile type of the phone library's QC.StaticMethodCollection namespace:
// the fields ProgramPDR_Info.cs reads and writes.
namespace QC.StaticMethodCollection
{
    /// <summary>
    /// One NAI profile as the phone stores it.
    /// </summary>
    public class NAI_Info
    {
        public string name;
        public bool active;
        public bool enabled;
        public bool usePrefix;
        public bool useTetheredPrefix;
        public int length;
        public string nai_domain_prefix;
        public string nai_tethered_domain_prefix;
        public string nai_domain;
        public string nai_tethered_domain;
        public bool mn_ha_spi_enable;
        public short mn_ha_spi;
        public bool mn_aaa_spi_enable;
        public short mn_aaa_spi;
        public bool rev_tunnel_enable;
        public string home_addr;
        public string primary_ha_addr;
        public string secondary_ha_addr;
    }
}
