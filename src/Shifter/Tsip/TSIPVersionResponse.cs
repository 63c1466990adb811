namespace Shifter.Tsip
{
    /// <summary>
    /// Holds the version and build date of two firmware parts, named Nav and Sig. Every field
    /// starts at 0 until it is set, so 0 means the value was never filled in.
    /// </summary>
    public class TSIPVersionResponse
    {
        int Nav_Major_Version;

        int Nav_Minor_Version;

        /// <summary>
        /// Month, day and year are stored as separate ints exactly as they were set, with no check
        /// that they form a valid date.
        /// </summary>
        int Nav_Month;

        int Nav_Day;

        int Nav_Year;

        int Sig_Major_Version;

        int Sig_Minor_Version;

        int Sig_Month;

        int Sig_Day;

        int Sig_Year;

        /// <returns> the nav_Major_Version
        ///         </returns>
        public int GetNav_Major_Version()
        {
            return Nav_Major_Version;
        }

        /// <param name="nav_Major_Version"> the nav_Major_Version to set </param>
        public void SetNav_Major_Version(int nav_Major_Version)
        {
            this.Nav_Major_Version = nav_Major_Version;
        }

        /// <returns> the nav_Minor_Version
        ///         </returns>
        public int GetNav_Minor_Version()
        {
            return Nav_Minor_Version;
        }

        /// <param name="nav_Minor_Version"> the nav_Minor_Version to set </param>
        public void SetNav_Minor_Version(int nav_Minor_Version)
        {
            this.Nav_Minor_Version = nav_Minor_Version;
        }

        /// <returns> the nav_Month
        ///         </returns>
        public int GetNav_Month()
        {
            return Nav_Month;
        }

        /// <param name="nav_Month"> the nav_Month to set </param>
        public void SetNav_Month(int nav_Month)
        {
            this.Nav_Month = nav_Month;
        }

        /// <returns> the nav_Day
        ///         </returns>
        public int GetNav_Day()
        {
            return Nav_Day;
        }

        /// <param name="nav_Day"> the nav_Day to set </param>
        public void SetNav_Day(int nav_Day)
        {
            this.Nav_Day = nav_Day;
        }

        /// <returns> the nav_Year
        ///         </returns>
        public int GetNav_Year()
        {
            return Nav_Year;
        }

        /// <param name="nav_Year"> the nav_Year to set </param>
        public void SetNav_Year(int nav_Year)
        {
            this.Nav_Year = nav_Year;
        }

        /// <returns> the sig_Major_Version
        ///         </returns>
        public int GetSig_Major_Version()
        {
            return Sig_Major_Version;
        }

        /// <param name="sig_Major_Version"> the sig_Major_Version to set </param>
        public void SetSig_Major_Version(int sig_Major_Version)
        {
            this.Sig_Major_Version = sig_Major_Version;
        }

        /// <returns> the sig_Minor_Version
        ///         </returns>
        public int GetSig_Minor_Version()
        {
            return Sig_Minor_Version;
        }

        /// <param name="sig_Minor_Version"> the sig_Minor_Version to set </param>
        public void SetSig_Minor_Version(int sig_Minor_Version)
        {
            this.Sig_Minor_Version = sig_Minor_Version;
        }

        /// <returns> the sig_Month
        ///         </returns>
        public int GetSig_Month()
        {
            return Sig_Month;
        }

        /// <param name="sig_Month"> the sig_Month to set </param>
        public void SetSig_Month(int sig_Month)
        {
            this.Sig_Month = sig_Month;
        }

        /// <returns> the sig_Day
        ///         </returns>
        public int GetSig_Day()
        {
            return Sig_Day;
        }

        /// <param name="sig_Day"> the sig_Day to set </param>
        public void SetSig_Day(int sig_Day)
        {
            this.Sig_Day = sig_Day;
        }

        /// <returns> the sig_Year
        ///         </returns>
        public int GetSig_Year()
        {
            return Sig_Year;
        }

        /// <param name="sig_Year"> the sig_Year to set </param>
        public void SetSig_Year(int sig_Year)
        {
            this.Sig_Year = sig_Year;
        }
    }
}
