/*
 * Enumerates the five build kinds the core code can distinguish, PROD through DEV_MSI.
 */
namespace SellaRo.Core
{
    public enum BuildType
    {
        PROD,
        QA_MIRAVO,
        QA_MSI,
        DEV_MIRAVO,
        DEV_MSI
    }
}
