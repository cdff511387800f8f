/*
 * Backs the license screen and supplies the license check used elsewhere. The Refresh License and
 * Get License actions log in to the licensing service through CWWSClientLicense, look up the
 * active license for the row's customer and product, show the result in a dialog, and save the
 * status, key and encoded check date on the current row. CheckLicense is static and runs without
 * the screen: it accepts a check made within the last 10 days, otherwise contacts the service
 * again and falls back to 10-day grace periods when the service cannot be reached or the license
 * no longer matches. Dates are kept as integers through GetLastCheckedFromDate and
 * GetDateFromLastChecked.
 */
using PX.Data;
using System;
using static TelsaVo.CWWSClientLicense;
using System.Net.Http;
using Newtonsoft.Json;
using PX.Data.BQL;

namespace TelsaVo
{
    public class CWLicensingMaint : PXGraph<CWLicensingMaint, CWLicensing>
    {
        /// <summary>
        /// Main selection - Licensing
        /// </summary>
        public PXSelect<CWLicensing> Licensing;

        /// <summary>
        /// Process - Show trace demo
        /// </summary>
        public PXAction<CWLicensing> DemoTrack;
        /// <summary>
        /// Process - refresh the actual license by server
        /// </summary>
        public PXAction<CWLicensing> RefreshLicense;
        /// <summary>
        /// Process - ask for the licensing key
        /// </summary>
        public PXAction<CWLicensing> GetLicense;

        #region Actions

        [PXProcessButton(CommitChanges = true)]
        [PXUIField(DisplayName = "Track Demo", Visible = false)]
        protected void demoTrack()
        {
        }

        [PXProcessButton(CommitChanges = true)]
        [PXUIField(DisplayName = "Refresh License")]
        protected void refreshLicense()
        {
            CWWSClientLicense clientLic = new CWWSClientLicense();
            try {
                // Login throws InvalidCredentialsException when the service rejects the
                // credentials, and that exception is rethrown below; any other exception ends the
                // action without a message.
                clientLic.Login();
                
                (SYNERIOCustomerLicense license, string msg) retLicense = clientLic.FindLicense(Licensing.Current.CustomerCode, Licensing.Current.ProductID);                
                SYNERIOCustomerLicense license = retLicense.license;
                string msgError = retLicense.msg;
               
                CWLicensing copyLicensing = (CWLicensing)Licensing.Cache.CreateCopy(Licensing.Current);
               
                if (license == null)
                {
                    //There not exists or error license,                   
                    Licensing.Ask(TX.Localize("Result"), String.IsNullOrEmpty(msgError) ? TX.Localize("License is not valid.") : msgError, MessageButtons.OK);

                    // -1 keeps this row out of CheckLicense, which only reads rows with status 1.
                    copyLicensing.CurrentStatus = -1;
                }
                else
                {                    
                    if (license.LicenseType == "Perpetual")
                    {                        
                        Licensing.Ask(TX.Localize("Result"), TX.Localize("License is perpetual"), MessageButtons.OK);
                    }
                    else
                    {                       
                        Licensing.Ask(TX.Localize("Result"), TX.Localize("License expiration date: ") + license.CurrentPlanEndDate.Value.ToString("d"), MessageButtons.OK);
                    }

                    copyLicensing.CurrentStatus = 1;
                    // Setting LastChecked through the property also clears the server-down date,
                    // the grace date and the trace on the copy.
                    copyLicensing.LastChecked = GetLastCheckedFromDate(DateTime.Now);
                    // An existing key is kept; only an empty key is filled from the service.
                    if (copyLicensing.LicenseKey == null)
                    {
                        copyLicensing.LicenseKey = license.LicenseKey;
                    }                    
                }
                Licensing.Update(copyLicensing);
                Actions.PressSave();
            }
            catch (CWWSClientLicense.InvalidCredentialsException ex)
            {                
                throw ex;
            }
            catch (PXDialogRequiredException)
            {
                // Ask throws this exception to show its dialog, so it has to pass through; after
                // the user answers, the action runs again from the start, repeating the login and
                // lookup, and Ask then returns instead of throwing.
                throw;
            }
            catch (Exception) {
            }
            finally
            {
                clientLic.Logout();
            }
        }     

        [PXProcessButton(CommitChanges = true)]
        [PXUIField(DisplayName = "Get License")]
        protected void getLicense()
        {
            // Unlike Refresh License, this always replaces the stored key with the service's key;
            // on failure it clears the key and sets LastChecked to 0, which through the setter
            // also clears the grace dates and trace.
            CWWSClientLicense clientLic = new CWWSClientLicense();
            try
            {
                clientLic.Login();
                (SYNERIOCustomerLicense license, string msg) retLicense = clientLic.FindLicense(Licensing.Current.CustomerCode, Licensing.Current.ProductID);
                SYNERIOCustomerLicense license = retLicense.license;
                string msgError = retLicense.msg;

                CWLicensing copyLicensing = (CWLicensing)Licensing.Cache.CreateCopy(Licensing.Current);
               
                if (license == null)
                {                    
                    Licensing.Ask(TX.Localize("Error"), String.IsNullOrEmpty(msgError) ? TX.Localize("License not available.Contact Alvinix support at support@vendor.example.") : msgError, MessageButtons.OK);
                   
                    copyLicensing.CurrentStatus = -1;
                    copyLicensing.LicenseKey = null;
                    copyLicensing.LastChecked = 0;

                    Licensing.Update(copyLicensing);
                    Actions.PressSave();
                    return;
                }
                
                copyLicensing.CurrentStatus = 1;
                copyLicensing.LicenseKey = license.LicenseKey;
                copyLicensing.LastChecked = GetLastCheckedFromDate(DateTime.Now);
                                
                Licensing.Update(copyLicensing);
                Actions.PressSave();                
            }
            catch (CWWSClientLicense.InvalidCredentialsException ex)
            {
                throw ex;
            }
            catch (PXDialogRequiredException)
            {
                throw;
            }
            catch (Exception)
            {
            }
            finally
            {
                clientLic.Logout();
            }
        }
        #endregion

        /// <summary>
        /// Convert number to date
        /// </summary>
        /// <param name="lastchecked"></param>
        public static DateTime GetDateFromLastChecked(int? lastchecked)
        {
            // Reverses GetLastCheckedFromDate: subtract the offset, divide by 20 with integer
            // division, and add that many days to the base date. Example: 327443 gives (327443 -
            // 327243) / 20 = 10, so midnight 10 days after the base date; null returns the base
            // date itself, and 0 gives a date long before it.
            DateTime baseDate = new DateTime(1998, 1 ,19);
            

            int retDays = 0;
            if (lastchecked != null)
            {
                retDays = (int)lastchecked - 327243;
                retDays /= 20;
                return baseDate.AddDays(retDays);
            }
            return baseDate;
        }

        /// <summary>
        /// Convert date to number
        /// </summary>
        /// <param name="checkeddate"></param>
        public static int GetLastCheckedFromDate(DateTime checkeddate)
        {
            // Whole days since the base date, times 20, plus the offset; TimeSpan.Days truncates,
            // so the time of day is lost. Example: 10 days and 5 hours after the base date gives
            // 10 * 20 + 327243 = 327443, which decodes back to midnight of that day.
            int retNumber = 0;
            DateTime baseDate = new DateTime(1998, 1, 19);
            retNumber = (checkeddate-baseDate).Days;
            retNumber *= 20;
            retNumber += 327243;
            return retNumber;
        }

        public static bool CheckLicense(PXGraph graph, string product)
        {
            // Overload for callers that do not need the remaining grace days; the value written by
            // the full overload is discarded.
            int graceDaysRemaning = 0;

            return CheckLicense(graph, product, ref graceDaysRemaning);
        }

        /// <summary>
        /// Check a license by product
        /// </summary>
        /// <param name="product">Productid</param>
        /// <returns></returns>
        public static bool CheckLicense(PXGraph graph, string product, ref int graceDaysRemaning)
        {                          
            bool retValid = false;
            DateTime datecheked;

            CWWSClientLicense clientLic = new CWWSClientLicense();
            //If demo -> return true -> pass throug
            if (clientLic.IsDemo())
            {
                return true;
            }
            // Rows are matched by product prefix (product + '%') and status 1; no match and more
            // than one match both fail the check.
            PXResultset<CWLicensing> lics = PXSelectReadonly<CWLicensing, Where<CWLicensing.productID, Like<Required<CWLicensing.productID>>,
                And<CWLicensing.currentStatus, Equal<Required<CWLicensing.currentStatus>>>>>.Select(graph, product + '%', 1);
            if (lics == null || lics.Count == 0)
            {                               
                return false;
            }
            else
            {
                if (lics.Count > 1)
                {                   
                    return false;   
                }
                else
                {
                    //One license
                    CWLicensing lic = (CWLicensing)lics[0];
                    
                    datecheked = GetDateFromLastChecked(lic.LastChecked);
                    // The decoded date is midnight of the day of the last good check. Example: a
                    // check at any time on day D stays valid until midnight at the start of day
                    // D+10. A stored date later than now also forces a new check.
                    if ( datecheked < DateTime.Now.AddDays(-10) || datecheked > DateTime.Now)
                    {
                        bool servererror = false;
                        string servererrorlog = "";
                        //Check Period Grace
                        DateTime datecheckedgrace = GetDateFromLastChecked(lic.ServerDownChecked);
                        // A server-down grace period that started within the last 10 days passes
                        // without contacting the service.
                        if (lic.ServerDownChecked > 0 && datecheckedgrace >= DateTime.Now.AddDays(-10) && datecheckedgrace < DateTime.Now)
                        {
                            //In the grace period , so return results (valid)
                            return true;
                        }

                        //Server down detection
                        try
                        {
                            // Any login failure other than rejected credentials counts as the
                            // service being down, and its stack trace is kept for ServerLogTrace.
                            clientLic.Login();
                        }
                        catch (CWWSClientLicense.InvalidCredentialsException ex)
                        {
                            throw ex;
                        }
                        catch (Exception e)
                        {
                            servererror = true;
                            servererrorlog = e.StackTrace.ToString();
                        }

                        if (servererror)
                        {                            
                            // The first outage stores today's encoded date and the trace and
                            // passes; PXUpdate writes the table directly, so lic itself is not
                            // changed.
                            if (lic.ServerDownChecked == 0)
                            {                                
                                PXUpdate<Set<CWLicensing.serverDownChecked, Required<CWLicensing.serverDownChecked>,
                                    Set<CWLicensing.serverLogTrace, Required<CWLicensing.serverLogTrace>>>,
                                    CWLicensing, 
                                    Where<CWLicensing.productID, Equal<Required<CWLicensing.productID>>>>.Update(graph, GetLastCheckedFromDate(DateTime.Now), servererrorlog, 
                                    lic.ProductID);
                                return true;
                            }
                            else
                            {                                
                                // Reaching here with a recorded outage means its start lies
                                // outside the window tested earlier, so a start older than 10 days
                                // or later than now fails the check.
                                datecheckedgrace = GetDateFromLastChecked(lic.ServerDownChecked);
                                if (datecheckedgrace < DateTime.Now.AddDays(-10) || datecheckedgrace > DateTime.Now)
                                {                                    
                                    return false;
                                }
                                else
                                {
                                    //In 10 days grace period                                   
                                    return true;
                                }
                            }
                        }

                        (SYNERIOCustomerLicense license, string msg) retLicense = clientLic.FindLicense(lic.CustomerCode, lic.ProductID);
                        SYNERIOCustomerLicense license = retLicense.license;
                        string msgError = retLicense.msg;

                        if (license == null)
                        {                           
                            //Error or not exists -> return false.
                            return false;
                        }

                        // The service's key must equal the stored key after trimming, and the
                        // license must be perpetual or its plan end date must not have passed; a
                        // null end date makes the lifted comparison false, so a non-perpetual
                        // license without one does not match.
                        if (license.LicenseKey.Trim() == lic.LicenseKey.Trim() && (license.LicenseType.Trim() == "Perpetual" || 
                            DateTime.Now <= license.CurrentPlanEndDate))
                        {
                            //Licences match up, update last checked date and return that instance is licensed.
                            PXUpdate<Set<CWLicensing.lastChecked, Required<CWLicensing.lastChecked>, 
                                Set<CWLicensing.serverDownChecked, Required<CWLicensing.serverDownChecked>, 
                                Set<CWLicensing.periodGraceChecked, Required<CWLicensing.periodGraceChecked>,
                                Set<CWLicensing.serverLogTrace, Required<CWLicensing.serverLogTrace>>>>>, CWLicensing, Where<CWLicensing.productID, Equal<Required<CWLicensing.productID>>>>.Update(graph, GetLastCheckedFromDate(DateTime.Now), 
                                0, 0, "", lic.ProductID);

                            // The update above clears ServerDownChecked, PeriodGraceChecked and
                            // ServerLogTrace by value, because PXUpdate writes the columns
                            // directly and the LastChecked setter does not run.
                            retValid = true;
                        }
                        else
                        {     
                            // The first mismatch or expiry seen starts a 10-day grace period and
                            // reports all 10 days remaining.
                            if (lic.PeriodGraceChecked == 0)
                            {
                                PXUpdate<Set<CWLicensing.periodGraceChecked, Required<CWLicensing.periodGraceChecked>>, CWLicensing, Where<CWLicensing.productID, Equal<Required<CWLicensing.productID>>>>.Update(graph, GetLastCheckedFromDate(DateTime.Now), 
                                lic.ProductID);
                                graceDaysRemaning = 10;
                                return true;
                            }
                            else
                            {          
                                // Later mismatches pass while the grace start lies within 10 days;
                                // the remaining days are 10 minus the whole days elapsed since
                                // midnight of the start day. Example: a grace start on day D
                                // checked at noon on D+3 gives 3.5 days, truncated to 3, so 10 - 3
                                // = 7.
                                datecheckedgrace = GetDateFromLastChecked(lic.PeriodGraceChecked);
                                if (datecheckedgrace < DateTime.Now.AddDays(-10) || datecheckedgrace > DateTime.Now)
                                {                                   
                                    return false;
                                }
                                else
                                {
                                    //In 10 days grace period                                   
                                    graceDaysRemaning = 10 - (int)(DateTime.Now - datecheckedgrace).TotalDays;
                                    return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        //Checked within the last 10 days
                        retValid = true;
                    }
                }
                return retValid;
            }         
        }

        /// <summary>
        /// Cache handling 
        /// </summary>
        /// <param name="cache"></param>
        /// <param name="e"></param>
        protected virtual void CWLicensing_CurrentStatus_FieldVerifying(PXCache cache, PXFieldVerifyingEventArgs e)
        {
            //If null return
            if (e.Row == null) return;

            // Setting the status to 1 is refused when another row whose ProductID shares the first
            // seven characters already has status 1: the new value becomes 0 and a warning is
            // shown. Product IDs shorter than seven characters skip this test, and the row itself
            // is skipped by comparing ProductID.
            CWLicensing lic = (CWLicensing)e.Row;
            //to test that there is a license of this module
            if ((int)e.NewValue == 1)
            {
                if (lic.ProductID != null && lic.ProductID.Length >= 7)
                {
                    foreach (CWLicensing val in Licensing.Select()){
                        if (val.ProductID == lic.ProductID) continue;
                        if (val.ProductID != null && val.ProductID.Length >= 7 &&
                            val.ProductID.Substring(0, 7) == lic.ProductID.Substring(0, 7)  &&
                            val.CurrentStatus == 1)
                        {
                            PXUIFieldAttribute.SetWarning<CWLicensing.currentStatus>(cache, lic, 
                                TX.Localize("There is already one active license type for this product"));
                            e.NewValue = 0;
                            break;
                        }                        
                    }                    
                }
            }
        }
    }
}
