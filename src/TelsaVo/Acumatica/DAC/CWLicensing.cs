/*
 * Stores one license record per product: the customer and product it belongs to, the key returned
 * by the licensing service, an encoded date of the last successful check, a status flag, and two
 * encoded grace-period start dates with a trace of the last server failure. CWLicensingMaint edits
 * these rows through its screen cache and also writes them directly with PXUpdate inside
 * CheckLicense. Assigning LastChecked through its property clears the grace fields and the trace,
 * so recording a good check starts grace tracking over.
 */
using System;
using PX.Data;

namespace TelsaVo
{
	[Serializable]
	public partial class CWLicensing : IBqlTable
	{
		#region LicenseID
		public abstract class licenseID : PX.Data.BQL.BqlInt.Field<licenseID> { }
		protected Int32? _LicenseID;
		[PXDBIdentity]
		[PXUIField(DisplayName = "License ID", Visible = false)]
		public virtual Int32? LicenseID
		{
			get
			{
				return this._LicenseID;
			}
			set
			{
				this._LicenseID = value;
			}
		}
		#endregion
		#region ProductID
		public abstract class productID : PX.Data.BQL.BqlString.Field<productID> { }
		/// <summary>
		/// ProductID is the only key column, so each product has at most one row; CheckLicense
		/// matches it by prefix with LIKE, and the status handler in CWLicensingMaint compares its
		/// first seven characters across rows.
		/// </summary>
		[PXDBString(256, IsKey = true, IsUnicode = true, InputMask = "")]
		[PXUIField(DisplayName = "Product ID")]
		public virtual String ProductID { get; set; }
		#endregion
		#region CustomerCode
		public abstract class customerCode : PX.Data.BQL.BqlString.Field<customerCode> { }		
		[PXDBString(256, IsUnicode = true, InputMask = "")]
		[PXDefault("")]
		[PXUIField(DisplayName = "Customer Code")]
		public virtual String CustomerCode { get; set; }
		#endregion
		#region Key
		public abstract class licenseKey : PX.Data.BQL.BqlString.Field<licenseKey> { }
		[PXDBString(128, IsUnicode = true, InputMask = ">CCCCC-CCCCC-CCCCC-CCCCC-CCCCC")]
		[PXUIField(DisplayName = "License Key")]
		public virtual String LicenseKey { get; set; }
		#endregion
		#region LastChecked
		public abstract class lastChecked : PX.Data.BQL.BqlInt.Field<lastChecked> { }
		/// <summary>
		/// This backing field is public, and writing it directly bypasses the setter below, leaving
		/// the grace fields and trace untouched.
		/// </summary>
		public Int32? _LastChecked;
		[PXDBInt]
		[PXDefault(0)]
		[PXUIField(DisplayName = "Last Checked")]
		public virtual Int32? LastChecked	{
			get
			{
				return this._LastChecked;
			}
			set
			{
				this._LastChecked = value;
				// Every assignment through the property clears the server-down date, the grace
				// date and the trace on the same object, so a fresh check cancels any running
				// grace period.
				ServerDownChecked = 0;
				PeriodGraceChecked = 0;
				ServerLogTrace = "";
			}
		}
		#endregion
		#region CurrentStatus
		public abstract class currentStatus : PX.Data.BQL.BqlInt.Field<currentStatus> { }
		/// <summary>
		/// 1 marks an active license and -1 a failed lookup; CheckLicense only reads rows with 1,
		/// and a new value of 1 is turned back to 0 when another product with the same
		/// seven-character prefix is already active.
		/// </summary>
		[PXDBInt]
		[PXDefault(0)]
		[PXUIField(DisplayName = "Current Status")]
		public virtual Int32? CurrentStatus { get; set; }
		#endregion
		#region ServerDownChecked
		public abstract class serverDownChecked : PX.Data.BQL.BqlInt.Field<serverDownChecked> { }
		/// <summary>
		/// Encoded date of the first failed login to the service; 0 means no outage is being
		/// tracked, and CheckLicense allows 10 days from this date.
		/// </summary>
		[PXDBInt]
		[PXDefault(0)]
		[PXUIField(DisplayName = "Server Down Checked")]
		public virtual Int32? ServerDownChecked { get; set; }
		#endregion
		#region PeriodGraceChecked
		public abstract class periodGraceChecked : PX.Data.BQL.BqlInt.Field<periodGraceChecked> { }
		/// <summary>
		/// Encoded date when the service first returned a key that did not match or a plan that had
		/// ended; 0 means none, and CheckLicense allows 10 days from it.
		/// </summary>
		[PXDBInt]
		[PXDefault(0)]
		[PXUIField(DisplayName = "Period Grace Checked")]
		public virtual Int32? PeriodGraceChecked { get; set; }
		#endregion
		#region ServerLogTrace
		public abstract class serverLogTrace : PX.Data.BQL.BqlString.Field<serverLogTrace> { }
		[PXDBString(IsUnicode = true)]
		[PXUIField(DisplayName = "ServerLogTrace")]
		public virtual String ServerLogTrace { get; set; }
	    #endregion

		#region Audit Fields
		#region CreatedByID
		public abstract class createdByID : PX.Data.BQL.BqlGuid.Field<createdByID> { }
		[PXDBCreatedByID()]
		public virtual Guid? CreatedByID { get; set; }
		#endregion
		#region CreatedByScreenID
		public abstract class createdByScreenID : PX.Data.BQL.BqlString.Field<createdByScreenID> { }
		[PXDBCreatedByScreenID()]
		public virtual String CreatedByScreenID { get; set; }
		#endregion
		#region CreatedDateTime
		public abstract class createdDateTime : PX.Data.BQL.BqlDateTime.Field<createdDateTime> { }
		[PXDBCreatedDateTime()]
		public virtual DateTime? CreatedDateTime { get; set; }
		#endregion
		#region LastModifiedByID
		public abstract class lastModifiedByID : PX.Data.BQL.BqlGuid.Field<lastModifiedByID> { }
		[PXDBLastModifiedByID()]
		public virtual Guid? LastModifiedByID { get; set; }
		#endregion
		#region LastModifiedByScreenID
		public abstract class lastModifiedByScreenID : PX.Data.BQL.BqlString.Field<lastModifiedByScreenID> { }
		[PXDBLastModifiedByScreenID()]
		public virtual String LastModifiedByScreenID { get; set; }
		#endregion
		#region LastModifiedDateTime
		public abstract class lastModifiedDateTime : PX.Data.BQL.BqlDateTime.Field<lastModifiedDateTime> { }
		[PXDBLastModifiedDateTime()]
		public virtual DateTime? LastModifiedDateTime { get; set; }
		#endregion
		#region Note
		public abstract class noteID : PX.Data.BQL.BqlGuid.Field<noteID> { }
		[PXNote()]
		public virtual Guid? NoteID { get; set; }
		#endregion
		#region tstamp
		public abstract class tstamp : PX.Data.BQL.BqlByteArray.Field<tstamp> { }
		[PXDBTimestamp()]
		public virtual byte[] Tstamp { get; set; }
		#endregion
		#endregion
	}
}
