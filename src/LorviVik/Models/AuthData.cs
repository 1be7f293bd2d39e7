using System;

namespace TelneMex.LorviVik.Models
{
    /// <summary>
    /// The account's plan as the main storage keeps it. Nothing in the program writes one, so
    /// HasAgency stays false.
    /// </summary>
    [Serializable]
    public class AuthData
    {
        public bool HasAgency;
    }
}
