/*
 * Wraps an operator record and its connection preference as an editable profile, and tracks
 * whether the profile is custom, active or modified. The constructor clones the preference, then
 * works out the active flag from the operator's PLMN and the custom flag from the account type;
 * replacing Cp works both out again. Setters for name, auto-VPN and connection behaviour set
 * IsModified only when the value really changes.
 */
using System;
using Galrotro.Data;
using Galrotro.Base.Contracts;
using System.Diagnostics;

namespace Galrotro.DataAccessor
{
    public class ProfileData
    {
        private bool isCustom;
        private ConnectionPreference cp;
        private OPCO opco;
        private string name;

        /// <summary>
        /// The constructor runs first and recomputes the flags, then the object initializer forces
        /// isCustom to true and overwrites the name it chose.
        /// </summary>
        public ProfileData Copy()
        {
            return new ProfileData(this.opco, this.cp.Copy()) { isCustom = true, name = this.name };
        }

        public ConnectionPreference Cp
        {
            get { return this.cp; }
            // Stores the given preference without the ReadCloned call the constructor makes, then
            // works out both flags again; IsModified is left as it was.
            set
            {
                this.cp = value;
                SetIsCustom();
                SetIsActive();
            }
        }

        public bool IsCustom
        {
            get { return this.isCustom; }
        }

        public OPCO Opco
        {
            get { return this.opco; }
        }

        public string Name
        {
            // A non-custom profile always reports the operator's partner name, so the setter
            // ignores writes unless the profile is custom.
            get 
            {
                if (this.isCustom) return this.name;
                else return this.opco.OpcoData.PartnerName;
            }
            set 
            {
                if (this.isCustom)
                {
                    // A null or empty stored name counts as a change even when it equals value, so
                    // storing null and then assigning "" still sets IsModified.
                    if ((string.IsNullOrEmpty(this.name)) || (!this.name.Equals(value)))
                    {
                        this.name = value;
                        this.IsModified = true;
                    }
                }
            }
        }

        public bool AutoVPN
        {
            get { return this.cp.AutoConnectToVPN; }
            set 
            {
                if (this.cp.AutoConnectToVPN != value)
                {
                    this.cp.AutoConnectToVPN = value;
                    this.IsModified = true;
                }
            }
        }

        public ConnectionBehaviour ConBehav
        {
            get { return this.cp.ConnectionBehaviour; }
            set { if (this.cp.ConnectionBehaviour!=value) { this.cp.ConnectionBehaviour = value; this.IsModified = true; } }
        }

        public bool IsActive { get; set; }
        public bool IsModified { get; set; }

        public ProfileData(OPCO opco, ConnectionPreference cp)
        {
            this.opco = opco;
            // Without a preference the profile counts as custom, has a null name and keeps
            // IsActive false.
            if (cp != null)
            {
                this.cp = cp.ReadCloned();
                SetIsActive();
                SetIsCustom();
                // The name is taken from the preference only for custom profiles.
                this.name = this.IsCustom ? this.cp.Name : this.opco.OpcoData.PartnerName;
            }
            else
            {
                this.isCustom = true;
                Diagnostic.Logger.Log(TraceLevel.Error, "Profile without cp!");
            }
        }

        private void SetIsCustom()
        {
            // Custom means there is no preference, or its account is Generic or GenericRomania;
            // any other account ties the profile to its operator.
            if ((this.cp != null) && (this.cp.Account != AccountType.Generic) && (this.cp.Account != AccountType.GenericRomania))
            {
                this.isCustom = false;
            }
            else this.isCustom = true;
        }

        private void SetIsActive()
        {
            try
            {
                // Active only when this operator's PLMN equals the environment operator's VF_PLMN;
                // if an exception is thrown it is logged and IsActive keeps its earlier value.
                if (this.opco.OpcoData.PLMN==EnvironmentData.GetInstance().Opco.VF_PLMN)
                {
                    this.IsActive = true;
                }
                else
                {
                    this.IsActive = false;
                }
            }
            catch (Exception e)
            {
                Diagnostic.Logger.Log(System.Diagnostics.TraceLevel.Error, e, "Profile:SetIsActive");
            }
        }

        public override string ToString()
        {
            string ret;
            
            // Builds a diagnostic string in which a missing preference or operator shows as *null*
            // instead of throwing.
            if (this.cp == null)
                ret = " *null*";
            else
                ret = ":" + this.cp.ToString();

            ret += "; opco ";
            if (this.opco == null)
                ret += "= *null*";
            else
                ret += ":" + this.opco.OpcoData.ToString() + this.opco.ApnList.ToString();

            ret += "Profile Name=" + this.name + ";IsActive=" + this.IsActive.ToString() + ";IsModified=" + this.IsModified.ToString();
            return ret;
        }
    }
}
