using QC.QMSLPhone;

namespace ServiceProgramming
{
    /// <summary>
    /// Holds the one phone connection every test class shares.
    /// </summary>
    static class PhoneWrapper
    {
        /// <summary>
        /// The shared phone.
        /// </summary>
        public static Phone phone = new Phone();
    }
}
