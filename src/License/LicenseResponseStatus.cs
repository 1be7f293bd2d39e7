/*
 * Result codes for license requests, each with a fixed integer value; OK is zero and every other
 * status is nonzero.
 */
namespace TelneMex.License
{
    public enum LicenseResponseStatus
    {
        OK                           = 0,
        LICENSE_EMPTY                = 1,
        LICENSE_NOT_FOUND            = 2,
        LICENSE_DISABLED             = 3,
        LICENSE_EXPIRED              = 4,
        ACTIVATION_SERVER_ERROR      = 5,
        INVALID_INPUT                = 6,
        NO_SPARE_ACTIVATIONS         = 7,
        NO_ACTIVATION_FOUND          = 8,
        NO_REACTIVATION_ALLOWED      = 9,
        OTHER_ERROR                  = 10,
        NETWORK_ERROR                = 11,
        /// <summary>
        /// Highest code; the values run without gaps from 0 to 12.
        /// </summary>
        UNKNOWN_FORMAT               = 12
    }
}
