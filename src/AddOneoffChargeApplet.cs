/*
 * Drives a modal page for adding a one-off charge to an account, optionally linked to a service
 * request. A caller opens it through InitView, which checks access and saves the account key, and
 * optionally an entity key and sender, in state. SetDefaultValues then puts a new one-off charge
 * and a calculation detail collection into CompList under fixed IDs, and InitialLoad renders the
 * page from them. The page handlers look those two components up by ID, rebuild the calculation
 * section to suit whether the chosen line item setup is value-based, quantity-based, both or
 * neither, and recompute the amounts. OnClickDone validates the input, saves the charge with its
 * calculation details, optionally links it to the service request, and closes the modal with the
 * new charge key.
 */
using System;
using System.Collections;
using System.Data;
using System.Web.UI.WebControls;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.CRM;
using Welririx.Resources;
using Welririx.Resources.RateTable;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Billing
{
	/// <summary>
	/// Child applet whose state values are written by InitView before the modal opens and read back
	/// by the handlers on later requests. The charge and calculation details live in CompList
	/// between requests and are always fetched by ID, so each handler checks for null before using
	/// them.
	/// </summary>
	public class AddOneoffChargeApplet:ChildVisualApplet
	{
		#region Result Codes
		/// <summary>
		/// Result codes attached to the errors this applet creates. The values are 0, 1, 2 and 4,
		/// and DisplayMessage uses 4 when a local string cannot be loaded.
		/// </summary>
		public struct ResultCodesApplet
		{
			public const long UNABLEToReadResourceFile			=	4;
			public static long NULLComponent	= 0;

			public static long FAILEDLoad	= 1;

			public static long FAILEDOperation	= 2;

		}
		#endregion

		#region	Member Variables (Contants)
		/// <summary>
		/// SetDefaultValues adds the charge under this ID, and every handler retrieves it by the
		/// same ID.
		/// </summary>
		private	const string _OneoffCharge			= "OneoffCharge";
		/// <summary>
		/// CompList ID of the calculation detail collection that OnClickDone saves together with
		/// the charge.
		/// </summary>
		private const string _CALCDETAILS			= "CalculationDetailCollection";
		private const string _OneoffChargeMoniker		= "Welririx.Billing.OneoffCharge";
		private const string _LINEITEMSETUPSMoniker	= "Welririx.Billing.LineItemSetupCollection";
		private const string _CALCDETAILSMoniker		= "Welririx.Resources.RateTable.CalculationDetailCollection";
		/// <summary>
		/// State keys. Only the three-argument InitView saves EntityKey and Sender. Later code
		/// treats an entity key that converts to zero or less as meaning no service request.
		/// </summary>
		private const string _SVAccountKey			= "AccountKey";
		private const string _SVEntityKey			= "EntityKey";
		private const string _SVSender				= "Sender";
		private const string _LINEITEMSearchAppletMoniker= "Welririx.Billing.LineItemSearchApplet";
		/// <summary>
		/// Control IDs. The amount, subtotal, quantity, value and UOM controls are created at run
		/// time with these IDs, and validation messages, focus commands and SetControlValue calls
		/// address controls by them.
		/// </summary>
		private const string _Amount					= "ebAmount";
		private const string _Subtotal				= "ebSubtotal";
		private const string _Quantity				= "ebQuantity";
		private const string _Value					= "ebValue";
		private const string _UOM						= "ddUOM";
		private const string _OneoffChargeEditBox		= "ebOneoffCharge";
		private const string _ChargeBy				= "ebChargeBy";
		/// <summary>
		/// Pixel size of the modal window opened by both InitView overloads.
		/// </summary>
		private const int _Height			= 500;
		private const int _Width			= 650;	
		#endregion

		#region	Page methods
		/// <summary>
		/// Gets the URL of the Add One-off Charge page.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				// The calculation and print text user controls are swapped in from this same base
				// page path.
				return base.PagePath + "/AddOneoffCharge.aspx";
			}
		}
		#endregion		
		#region Methods

		/// <summary>
		/// Cleans up state settings.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			// Clears every key that either InitView overload may save, then runs the base cleanup.
			this.ClearStateValue(_SVAccountKey);			
			this.ClearStateValue(_SVEntityKey);
			this.ClearStateValue(_SVSender);
			base.CleanUpStateSettings();
		}
		
		/// <summary>
		/// Sets the default values for the OneoffCharge component and the calculation details,
		/// when adding a new one-off charge.
		/// </summary>
		/// <returns>Success if the call is successful; otherwise, an error Result.</returns>
		protected override Result SetDefaultValues()
		{
			Result l_objResult = Result.Success;
			// Base defaults run first, and the two components are created only if that succeeds.
			l_objResult	+= base.SetDefaultValues();
			if (l_objResult.IsSuccess)
			{
				IOneoffCharge l_objOneoffCharge = base.NewComponent(_OneoffChargeMoniker, base.CurrentUser) as IOneoffCharge;
				// A failed creation is not reported here. The component simply stays out of
				// CompList, and later handlers return a NULLComponent error when their lookup
				// finds nothing.
				if ( l_objOneoffCharge != null )
				{
					base.CompList.Add( l_objOneoffCharge, _OneoffCharge );
				}

				ICalculationDetailCollection l_objCalcDetails = base.NewComponent(_CALCDETAILSMoniker, base.CurrentUser) as ICalculationDetailCollection;
				if ( l_objCalcDetails != null )
				{
					base.CompList.Add( l_objCalcDetails, _CALCDETAILS );
				}
			}

			return l_objResult;
		}		

		/// <summary>
		/// Opens up the Add One-off page; Access the page with security check 9959
		/// </summary>
		/// <param name="p_AccountKey">AccountKey returned </param>
		/// <returns>Either a Success Result or an error Result.</returns>
		public override Result InitView( Object p_AccountKey )
		{
			Result l_objResult = Result.Success;
			// When access is denied or the key is null, nothing is saved and no window opens, and
			// the method still returns Success.
			if(base.CurrentUser.HasAccess(9959) && p_AccountKey != null)
			{
				// The key is saved as an int, and later readers convert it back with CastToInt.
				int intAccountKey = Converter.CastToInt(p_AccountKey);
				SaveStateValue(_SVAccountKey, intAccountKey);
				l_objResult	+= base.OpenModalWindow(PageUrl, _Width, _Height, "Add One-off Charge");
			}
			return l_objResult;
		}

		/// <summary>
		/// Overloaded InitView to pass two more parameters - EntityKey and Sender
		/// </summary>
		/// <param name="p_AccountKey">AccountKey returned </param>
		/// <param name="p_EntityKey">EntityKey returned </param>
		/// <param name="p_Sender">Sender returned </param>
		/// <returns>Either a Success Result or an error Result.</returns>
		public Result InitView(Object p_AccountKey, Object p_EntityKey, Object p_Sender )
		{
			Result l_objResult = Result.Success;
			// The sender may be null. Only the account and entity keys are required before the
			// window opens.
			if(base.CurrentUser.HasAccess(9959) && p_AccountKey != null && p_EntityKey != null)
			{
				int intAccountKey = Converter.CastToInt(p_AccountKey);
				int intEntityKey = Converter.CastToInt(p_EntityKey);
				string strSender = Converter.CastToString(p_Sender);
				SaveStateValue(_SVAccountKey, intAccountKey);
				SaveStateValue(_SVEntityKey, intEntityKey);
				// OnClickDone compares this sender string with "ServiceRequest" to decide whether
				// to create the link record.
				SaveStateValue(_SVSender, strSender);
				l_objResult	+= base.OpenModalWindow(PageUrl, _Width, _Height, "Add One-off Charge");
			}
			return l_objResult;
		}

		/// <summary>
		/// Performs the initial loading.
		/// </summary>
		/// <returns>Either a Success Result or an error Result.</returns>
		protected override Result InitialLoad()
		{
			Result l_objResult = Result.Success;
			l_objResult	+= base.InitialLoad();	
			if (l_objResult.IsSuccess)
			{
				l_objResult += RenderOneoffChargePage();
				// A service request that cannot be found is downgraded. Its description is shown
				// in a warning box and the result becomes Success, so the page still opens. Any
				// other failure is returned unchanged.
				if (!l_objResult.IsSuccess && l_objResult.Code == ServiceRequest.ResultCodes.NOTFOUNDServiceRequest)
				{
					//set failure as success to display message box
					string strErrMsg = l_objResult.Description;
					l_objResult = Result.Success;
					l_objResult += base.OpenMessageBox(strErrMsg, CmdShowMessageBox.MessageBoxType.Warning);
				}
			}
			return l_objResult;
		}	

		/// <summary>
		/// Calculates the amount(Subtotal * Quantity)
		/// </summary>
		/// <returns>Either a Success Result or an error Result.</returns>
		public Result CalculateAmount()
		{
			// The subtotal and quantity edit boxes carry a text-changed rule with this method's
			// name. OnClickCalculate and CalculateChargeAmount call it directly.
			Result l_objResult = Result.Success;
			IOneoffCharge l_OneoffCharge = base.CompList.GetByID(_OneoffCharge) as IOneoffCharge;
			if (l_OneoffCharge != null)
			{
				// Amount is Subtotal times Quantity, with the double quantity cast to decimal. For
				// example, a subtotal of 12.50 and a quantity of 3 give 37.50. The explicit cast
				// throws OverflowException for NaN, infinity, or values outside decimal's range.
				decimal l_decQuantity = (decimal)l_OneoffCharge.Quantity;
				l_OneoffCharge.Amount = l_OneoffCharge.Subtotal*l_decQuantity;
			}
			else
			{
				l_objResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,"NULL OneoffCharge object (objOneoffCharge)	in	COMPLIST	in	CalculateAmount().");
			}
			return l_objResult;
		}

		/// <summary>
		/// Clears all the controls on the page
		/// </summary>
		/// <returns>Either a Success Result or an error Result.</returns>
		public Result OnClickClear()
		{
			Result l_objResult = Result.Success;
			// Keys are copied into a list first, so the ControlValues enumeration is finished
			// before any value is set.
			IDictionaryEnumerator l_enumMembers = base.VContext.ControlValues.GetEnumerator();
			ArrayList l_arlKeys = new ArrayList();
			while (l_enumMembers.MoveNext())
			{
				l_arlKeys.Add (Converter.CastToString(l_enumMembers.Key));
			}
			foreach (object l_objKey in l_arlKeys)
			{
				// The comments label keeps its value, and every other control is set to the null
				// default string.
				if (Converter.CastToString(l_objKey) == "lblAddViewComments")
				{
					continue;
				}
				l_objResult	+= base.SetControlValueContaining (Converter.CastToString(l_objKey), NullDefault.StringDefault);
			}
			return l_objResult;
		}

		/// <summary>
		/// Calculates the OneoffCharge
		/// </summary>
		/// <returns>Either a Success Result or an error Result.</returns>
		public Result OnClickCalculate()
		{
			Result l_objResult = Result.Success;
			IOneoffCharge l_OneoffCharge = base.CompList.GetByID(_OneoffCharge) as IOneoffCharge;
			ICalculationDetailCollection l_objCalcDetails = base.CompList.GetByID(_CALCDETAILS) as ICalculationDetailCollection;
			if (l_OneoffCharge != null && l_objCalcDetails != null)
			{
				double l_dblValue = l_OneoffCharge.Value;
				// The UOM comes from the drop-down, which is rendered only for value-based setups.
				// If it holds the null default string, nothing is recalculated and Success is
				// returned.
				string l_strUOM = (string)base.GetControlValueContaining(_UOM);
				// The account key is refreshed from state before it is passed to the charge
				// calculation.
				l_OneoffCharge.Account.AccountKey = Converter.CastToInt(GetStateValue(_SVAccountKey));
				if (l_strUOM != NullDefault.StringDefault)
				{
					// Details from an earlier calculation are cleared before CalculateOneoffCharge
					// fills the collection again.
					l_objResult += l_objCalcDetails.Clear();
					if (l_objResult.IsSuccess)
					{
						//Determine which controls to show, based on configuration
						//Value based only charge
						if ((!l_OneoffCharge.LineItemSetup.IsQuantityBased) && l_OneoffCharge.LineItemSetup
							.IsValueBased)
						{
							l_objResult += l_OneoffCharge.CalculateOneoffCharge(l_OneoffCharge.Account.AccountKey, 
								l_dblValue, l_strUOM, ref l_objCalcDetails);
						}
					
						//Both Value and quantity based charge
						if (l_OneoffCharge.LineItemSetup.IsQuantityBased && l_OneoffCharge.LineItemSetup
							.IsValueBased)
						{
							l_objResult += l_OneoffCharge.CalculateOneoffCharge(l_OneoffCharge.Account.AccountKey, 
								l_dblValue, l_strUOM, ref l_objCalcDetails);

							// When the setup is also quantity-based, CalculateAmount then derives
							// Amount from the subtotal and quantity. On failure, a FAILEDOperation
							// error is added to the failed result.
							if (l_objResult.IsSuccess)
							{
								l_objResult += CalculateAmount();
							}
							else
							{
								l_objResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
									"UNABLE to calculate amount for OneoffCharge in OnClickCalculate().");
							}
						}
					}
				}
			}
			else
			{
				l_objResult	+= new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
					"NULL OneoffCharge or LineItemRates object in COMPLIST in OnClickCalculate().");
			}
			return l_objResult;
		}

		/// <summary>
		/// Handles OnClickDone Event.
		/// </summary> 
		/// <returns>Either a Success Result or an error Result.</returns> 
		public Result OnClickDone()
		{
			Result l_objResult = Result.Success;
			// When page validation fails, nothing is saved and Success is returned.
			if (ValidatePageControls())
			{
				IOneoffCharge l_OneoffCharge = base.CompList.GetByID(_OneoffCharge) as IOneoffCharge;
				ICalculationDetailCollection l_objCalcDetails = base.CompList.GetByID(_CALCDETAILS) as ICalculationDetailCollection;
				if (l_OneoffCharge != null && l_objCalcDetails != null)
				{
					// A setup key of 1 or less counts as no valid code chosen, and a validation
					// message is placed on the charge code box.
					if( l_OneoffCharge.LineItemSetup.LineItemSetupKey > 1 )
					{
						// The amount must be set and no greater than 99999999999999. Otherwise the
						// amount box gets a validation message and the charge is not saved.
						if(l_OneoffCharge.Amount != NullDefault.DecimalDefault && l_OneoffCharge.Amount <= 99999999999999 )
						{
							l_OneoffCharge.Account.AccountKey = Converter.CastToInt(GetStateValue(_SVAccountKey));
							// An unset quantity is saved as 1.
							if (l_OneoffCharge.Quantity == NullDefault.DoubleDefault)
							{
								l_OneoffCharge.Quantity = 1;
							}
							// The charge and its details are added first, and the service request
							// steps run only after this succeeds.
							l_objResult	+= l_OneoffCharge.AddOneoffChargeDetails(l_objCalcDetails);

							//If SVEntityKey is not null				
							if (l_objResult.IsSuccess && Converter.CastToInt(GetStateValue(_SVEntityKey)) > 0)
							{
								//Create a OOCServiceRequest object if the sender is the service request
								if (Converter.CastToString(GetStateValue(_SVSender)) == "ServiceRequest")
								{
									l_objResult += CreateOOCServiceRequest(l_OneoffCharge);
								}
							
								if (l_objResult.IsSuccess)
								{
									//Set the ServiceRequestNumber to be the SVEntityKey
									l_OneoffCharge.ServiceRequestNumber.ServiceRequestNumber = 
										Converter.CastToInt(GetStateValue(_SVEntityKey));
									// A failed update keeps the modal open with its Result.
									l_objResult += l_OneoffCharge.Update();
								}
							}
							// A failure from the add or from creating the link record also skips
							// the close and leaves the accumulated Result on the open modal.
							if (l_objResult.IsSuccess)
							{
								l_objResult	+= base.CloseModalView(l_OneoffCharge.OneoffChargeKey);
							}
						}
						else
						{
							l_objResult	+= DisplayMessage("InvalidAmount", _Amount);
						}
					}
					else
					{
						l_objResult	+= DisplayMessage("InvalidCode", _OneoffChargeEditBox);
					}
				}
				else
				{
					l_objResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
						"Null OneoffCharge component in CompList in OnClickDone().");
				}
			}
			return l_objResult;
		}

		/// <summary>
		/// Occurs when the OneoffCharge is changed
		/// </summary>
		/// <returns>Either a Success Result or an error Result.</returns>
		public Result OnOneoffChargeTextChange()
		{
			Result l_objResult = Result.Success;
			IOneoffCharge l_objOneoffCharge = base.CompList.GetByID(_OneoffCharge) as IOneoffCharge;
			// A fresh setup collection is created for each change and is not kept in CompList.
			ILineItemSetupCollection l_objLineItemSetups = base.NewComponent(_LINEITEMSETUPSMoniker) as ILineItemSetupCollection;
			if (l_objOneoffCharge != null && l_objLineItemSetups != null)
			{
				// The calculation fields are reset and the quantity set to 1 before the new code
				// is looked up. A code that fails to resolve therefore leaves these reset values
				// on the charge.
				l_objOneoffCharge.Amount = NullDefault.IntDefault;
				l_objOneoffCharge.Value = NullDefault.DoubleDefault;
				l_objOneoffCharge.Subtotal = NullDefault.DecimalDefault;
				l_objOneoffCharge.LineItemSetup.LineItemSetupKey = NullDefault.IntDefault;
				l_objOneoffCharge.Quantity = 1;
				// Looks up setups matching the charge's current code.
				l_objResult	+= l_objLineItemSetups.LoadLineItemSetupCodeForOneoffCharge(
					l_objOneoffCharge.LineItemSetup.Code);
				if (l_objResult.IsSuccess)
				{
					if (!l_objResult.IsNoDataFound)
					{
						//Exactly one rec
						if (l_objLineItemSetups.Count == 1)  
						{
							l_objResult += l_objOneoffCharge.LineItemSetup.CopyFrom(l_objLineItemSetups[0]);
							if (l_objResult.IsSuccess)
							{
								l_objOneoffCharge.PrintText = l_objOneoffCharge.LineItemSetup.PrintText;
								// An editable print text swaps in the print text control. The
								// calculation section is rebuilt in either case.
								if (l_objOneoffCharge.LineItemSetup.IsPrintTextEditable)
								{
									l_objResult += this.SwapView("uccPrintText", base.PagePath + "/OneoffChargePrintText.ascx");
								}
								l_objResult	+= RenderOneoffChargeCalculationSection(l_objOneoffCharge);
							}
						} 
						else  //Multiple Records
						{
							l_objResult	+= DisplayMessage("MultipleCode", _OneoffChargeEditBox);
						}
					}
					else   //No data found
					{
						l_objResult += DisplayMessage("InvalidCode", _OneoffChargeEditBox);
					}
				} 
				else
				{
					l_objResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, 
						"Load is failed	on LineItemSetupCollection in	OnOneoffChargeTextChange().");
				}
			} 
			else
			{
				l_objResult	+= new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
					"Null DepositCharge or LineItemSetupCollection component in OnOneoffChargeTextChange()");
			}
			return l_objResult;
		}
		
		/// <summary>
		/// Handles  opens One-off Popup
		/// </summary>
		/// <returns>Either a Success Result or an error Result.</returns>
		public Result OnClickOneoffChargePopup()
		{
			Result l_objResult = Result.Success;
			IOneoffCharge l_objOneoffCharge = base.CompList.GetByID(_OneoffCharge) as IOneoffCharge;
			if (l_objOneoffCharge != null)
			{
				// Opens the line item search as a child applet for one-off charge setups, seeded
				// with the current code. The selection comes back through
				// OnOneoffChargePopupClosed.
				l_objResult	+= base.CallChildApplet(_LINEITEMSearchAppletMoniker, 
					new EventDelegate(OnOneoffChargePopupClosed), LineItemSetupTypeIndicator.ONEOFFCHARGE, 
					l_objOneoffCharge.LineItemSetup.Code, true, BillingFamily.NONE, LineItemSetupOneOffOption.NONE);
			}
			else
			{
				l_objResult	+= new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
					"NULL LineItemSetup object (objLineItemSetup)	in	COMPLIST	in	OnClickOneoffChargePopup().");
			}
			return l_objResult;
		}

		/// <summary>
		/// Handles the event returned by the LineItem Search.
		/// </summary>
		/// <param name="p_return">Has the search parameter returned by LineItem Search.</param>
		/// <returns>Either a Success Result or an error Result.</returns>
		public Result OnOneoffChargePopupClosed(params object[] p_return)
		{
			Result l_objResult = Result.Success;
			// A null return is reported as informational. An empty array, or a grid with no
			// selected rows, changes nothing and returns Success.
			if (p_return != null)
			{
				if (p_return.Length > 0)
				{
					GridState lo_GridState = p_return[0] as GridState;
					if ( lo_GridState != null && lo_GridState.SelectedRows.Count > 0 )
					{
						// Only the first selected row is used. Its code, key and the two basis
						// flags are copied onto the charge's setup.
						GridState.GridRow lo_SelectedRow = lo_GridState.SelectedRows[0];
						object lo_Code = lo_SelectedRow.Cells["LineItemSetup.Code"].Value;
						object lo_LineItemSetupKey = lo_SelectedRow.Cells["LineItemSetup.LineItemSetupKey"].Value;
						object lo_VBasedInd = lo_SelectedRow.Cells["LineItemSetup.IsValueBased"].Value;
						object lo_QBasedInd = lo_SelectedRow.Cells["LineItemSetup.IsQuantityBased"].Value;
						IOneoffCharge l_objOneoffCharge = base.CompList.GetByID(_OneoffCharge) as IOneoffCharge;
						if (l_objOneoffCharge != null)
						{
							l_objOneoffCharge.LineItemSetup.Code = Converter.CastToString(lo_Code);
							l_objOneoffCharge.LineItemSetup.LineItemSetupKey = Converter.CastToInt(lo_LineItemSetupKey);
							// Calling ToString on the flag cell values throws
							// NullReferenceException if a cell value is null.
							l_objOneoffCharge.LineItemSetup.IsValueBased = Converter.StringToBoolean(lo_VBasedInd.ToString());
							l_objOneoffCharge.LineItemSetup.IsQuantityBased = Converter.StringToBoolean(lo_QBasedInd.ToString());
							l_objResult += base.SetControlValueContaining(_OneoffChargeEditBox, 
								Converter.CastToString(lo_Code));
							
							// PrintText is copied only if the charge box was updated with the
							// chosen code.
							if (l_objResult.IsSuccess)
							{
								l_objOneoffCharge.PrintText = l_objOneoffCharge.LineItemSetup.PrintText;
							}
							// The print text swap runs whatever the earlier result. The
							// calculation render and the focus step below need success.
							if (l_objOneoffCharge.LineItemSetup.IsPrintTextEditable)
							{
								l_objResult += this.SwapView("uccPrintText", base.PagePath + "/OneoffChargePrintText.ascx");
							}
							if (l_objResult.IsSuccess)
							{
								l_objResult	+= RenderOneoffChargeCalculationSection(l_objOneoffCharge);
							}
							if (l_objResult.IsSuccess)
							{
								// Focus moves to the charge-by box after the calculation section
								// renders.
								l_objResult += base.Page.AddCommand(new CmdSetFocus(_ChargeBy));
							}
						}
						else
						{
							l_objResult	+= new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								"Null OneoffCharge component in CompList in OnOneoffChargePopupClosed().");
						}
					}
				}
			}
			else
			{
				l_objResult	+= new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Informational, 
					"NULL Return	Value	in	OnOneoffChargePopupClosed().");
			}
			return l_objResult;
		}
		#endregion

		#region Private Helper Methods
		/// <summary>
		/// Creates a record linking the charge to the service request whose number is the saved
		/// entity key. OnClickDone calls it when the sender is "ServiceRequest".
		/// </summary>
		private Result CreateOOCServiceRequest(IOneoffCharge p_objOneOffCharge)
		{
			Result l_objResult = Result.Success;
			// The component comes from ServerApplication.NewComponent rather than the applet's
			// NewComponent. The direct cast throws InvalidCastException for a component of another
			// type, where the as casts elsewhere would yield null.
			IOOCServiceRequest l_OOCServiceRequest = (IOOCServiceRequest) Welririx.Core.ServerApplication.NewComponent(
				"Welririx.Billing.OOCServiceRequest", null, base.CurrentUser);
			if (l_OOCServiceRequest != null)
			{
				l_OOCServiceRequest.OneoffCharge = p_objOneOffCharge;
				l_OOCServiceRequest.ServiceRequest.ServiceRequestNumber = Converter.CastToInt(GetStateValue(_SVEntityKey));
				l_objResult	+= l_OOCServiceRequest.Add();
				// A failed Add gets an extra error with code 9390009 appended, carrying the
				// exception from the failed result.
				if (!l_objResult.IsSuccess)
				{
					l_objResult	+= new Result(this, 9390009, ResultSeverity.Error, 
						"Failed to Add  OneoffCharge Service Request in OnClickDone().", l_objResult.Exception);
				}
			}
			else
			{	
				l_objResult	+= new Result(this, 9390010, ResultSeverity.Error, 
						"NULL Component  OneoffCharge Service Request in OnClickDone().", l_objResult.Exception);
			}
			return l_objResult;
		}

		//Creates a DropDownBox
		private DropDownBox CreateDropDownBox(int p_Top, short p_Index)
		{
			// Builds the UOM drop-down at the given top offset and tab index, bound to the
			// charge's UnitOfMeasure. PopulateUOM and OnClickCalculate find it by this ID.
			DropDownBox ddbUOM = new DropDownBox();
			ddbUOM.ID = _UOM;
			ddbUOM.Style.Add("LEFT", "39px");
			ddbUOM.Style.Add("TOP", p_Top + "px");
			ddbUOM.Width = Unit.Pixel(200);
			ddbUOM.LabelTip = "Unit Of Measurement of One-off";
			ddbUOM.DisabledCanEdit = false;
			ddbUOM.LabelText = "UOM";
			ddbUOM.LabelOffset = Unit.Pixel(90);
			ddbUOM.Bind = "OneoffCharge.UnitOfMeasure";
			ddbUOM.Moniker = _OneoffChargeMoniker;
			ddbUOM.TabIndex = p_Index;
		
			return ddbUOM;
		}

		//Creates a EditBox
		private EditBox CreateEditBox(string p_ID, string p_LabelText, int p_Top, string p_BindProperty, short p_Index)
		{
			// The ID decides the format. Value and quantity take non-negative input of up to 7
			// characters. Every other box takes non-negative input with two decimals, up to 12
			// characters.
			EditBox l_editBox = new EditBox();
			l_editBox.ID = p_ID;
			
			// Subtotal and quantity boxes recompute the amount when their text changes.
			if (p_ID.Equals(_Subtotal) || p_ID.Equals(_Quantity))
			{
				l_editBox.OnTextChangedRule = "CalculateAmount";
			}
			
			if (p_ID.Equals(_Value))
			{
				l_editBox.FormatType = EditBox.TextFormats.GreaterThanEqualTo0;
				l_editBox.MaxLength = 7;
				l_editBox.RangeMinValid = "0";
			} 
			else if (p_ID.Equals(_Quantity))
			{
				l_editBox.FormatType = EditBox.TextFormats.GreaterThanEqualTo0;
				l_editBox.MaxLength = 7;
				l_editBox.RangeMinValid = "0";
			}
			else
			{
				l_editBox.FormatType = EditBox.TextFormats.GreaterThanEqualTo0Decimal2;
				l_editBox.MaxLength = 12;
			}
			l_editBox.Width = Unit.Pixel(200);
			l_editBox.DecimalPlaces = 2;
			l_editBox.HasPopupButton = true;
			l_editBox.LabelTip = p_LabelText + " of the One-off";
			l_editBox.Bind = p_BindProperty;
			l_editBox.LabelOffset = Unit.Pixel(90);
			l_editBox.LabelText = p_LabelText;
			l_editBox.Required = true;
			l_editBox.Style.Add("LEFT", "40px");
			l_editBox.Style.Add("TOP", p_Top + "px");
			// RangeMinValid is set to "0" here for every box, which repeats the assignments made
			// above for value and quantity.
			l_editBox.RangeMinValid = "0";
			l_editBox.TabIndex = p_Index;
		
			return l_editBox;
		}

		//Renders the OneoffCharge page
		private Result RenderOneoffChargePage()
		{
			Result l_objResult = Result.Success;
			IOneoffCharge l_objOneoffCharge = base.CompList.GetByID(_OneoffCharge) as IOneoffCharge;
			ILineItemSetupCollection l_objLineItemSetups = base.NewComponent(_LINEITEMSETUPSMoniker) as ILineItemSetupCollection;
			if (l_objOneoffCharge != null && l_objLineItemSetups != null)
			{
				// The charge gets the account key, the current time and the signed-in employee
				// before any setup lookup.
				l_objOneoffCharge.Account.AccountKey = Converter.CastToInt(GetStateValue(_SVAccountKey));
				l_objOneoffCharge.ChargedDateTime = DateTime.Now;
				l_objOneoffCharge.ChargedBy.EmployeeID = base.CurrentUser.Employee.EmployeeID;

				//If SVEntityKey is not null				
				if (Converter.CastToInt(GetStateValue(_SVEntityKey)) > 0)
				{
					IServiceRequest l_objServiceRequest = (IServiceRequest) base.NewComponent(
						"Welririx.CRM.ServiceRequest", base.CurrentUser);
					IServiceRequestType l_objSerReqType = (IServiceRequestType) base.NewComponent(
						"Welririx.CRM.ServiceRequestType", base.CurrentUser);

					l_objServiceRequest.ServiceRequestNumber = Converter.
						CastToInt(GetStateValue(_SVEntityKey));
					l_objResult = l_objServiceRequest.Load();
					l_objSerReqType.RequestType	= l_objServiceRequest.RequestType.RequestType;
					l_objResult += l_objSerReqType.LoadByID();
					if (l_objResult.IsSuccess)
					{  
						l_objOneoffCharge.Comments.Text = l_objServiceRequest.Comments;
						l_objOneoffCharge.LineItemSetup = l_objSerReqType.OOCType;
					}
				}

				// The setup lookup uses the charge's code, which may be the one just taken from
				// the service request type.
				l_objResult	+= l_objLineItemSetups.LoadLineItemSetupCodeForOneoffCharge(
					l_objOneoffCharge.LineItemSetup.Code);

				if (l_objResult.IsSuccess)
				{
					//exactly one rec
					if (l_objLineItemSetups.Count == 1)  
					{
						l_objResult += l_objOneoffCharge.LineItemSetup.CopyFrom(l_objLineItemSetups[0]);
						if (l_objResult.IsSuccess)
						{	   
							l_objResult	+= RenderOneoffChargeCalculationSection(l_objOneoffCharge);
						}
						// Focus is set whether or not the copy and render succeeded.
						l_objResult += base.Page.AddCommand(new CmdSetFocus(_ChargeBy));
					}
				} 
				else
				{
					l_objResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, 
						"Load is failed on LineItemSetupCollection in RenderOneoffChargePage().");
				}
			} 
			else
			{
				l_objResult	+= new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
					"Null OneoffCharge or LineItemSetupCollection component in CompList in RenderOneoffChargePage().");
			}
			return l_objResult;
		}

		//Render OneoffCharge Calculation Section
		private Result RenderOneoffChargeCalculationSection(IOneoffCharge p_oneoffCharge)
		{
			Result l_objResult = Result.Success;
			// The calculation user control is swapped in first. All three group areas and the
			// detail collection must then be found, or a NULLComponent error is returned.
			l_objResult += this.SwapView("uccCalculate", base.PagePath + "/OneoffChargeCalculation.ascx");
			if (l_objResult.IsSuccess)
			{	
				GroupArea l_gaOneoffChargeCalculation = (GroupArea) base.FindControl("gaOneoffChargeCalculation");
				GroupArea l_gaCalculate = (GroupArea) base.FindControl("gaCalculate");
				GroupArea l_gaOneoffChargeMain = (GroupArea) base.FindControl("gaOneoffChargeMain");
				ICalculationDetailCollection l_CalcDetails =  base.CompList.GetByID(_CALCDETAILS) as ICalculationDetailCollection;
				if (l_gaOneoffChargeCalculation != null && l_gaCalculate != null && l_CalcDetails != null && l_gaOneoffChargeMain != null)
				{
					//Determine which controls to show, based on configuration
					//None of the controls are shown
					if (!p_oneoffCharge.LineItemSetup.IsQuantityBased && !p_oneoffCharge.LineItemSetup.IsValueBased)
					{
						// With neither flag, only the amount box is shown at top 40, the areas
						// shrink to 68 pixels, and gaCalculate is removed.
						EditBox l_AmountEditBox = CreateEditBox(_Amount, "Amount", 40, "OneoffCharge.Amount", 4);
						l_gaCalculate.Controls.Clear();
						l_gaOneoffChargeCalculation.Controls.Clear();	
						l_gaOneoffChargeCalculation.PositionedControls.Add(l_AmountEditBox);
						l_gaOneoffChargeMain.PositionedControls.Remove(l_gaCalculate);
						l_gaOneoffChargeCalculation.Height = Unit.Pixel(68);
						l_gaOneoffChargeMain.Height = Unit.Pixel(68);
					} 
					//Only Value controls is shown
					else if(!p_oneoffCharge.LineItemSetup.IsQuantityBased && p_oneoffCharge.LineItemSetup.IsValueBased)
					{
						// Value-only keeps gaCalculate in place and fills the UOM list after
						// adding value, UOM and amount at tops 40, 64 and 88.
						EditBox l_ValueEditBox = CreateEditBox(_Value, "Value", 40, "OneoffCharge.Value", 4);
						DropDownBox l_ddbUOM = CreateDropDownBox(64, 5);
						EditBox l_AmountEditBox = CreateEditBox(_Amount, "Amount", 88, "OneoffCharge.Amount", 6);
						l_gaOneoffChargeCalculation.Controls.Clear();	
						l_gaOneoffChargeCalculation.PositionedControls.Add(l_ValueEditBox);
						l_gaOneoffChargeCalculation.PositionedControls.Add(l_ddbUOM);
						l_gaOneoffChargeCalculation.PositionedControls.Add(l_AmountEditBox);
						l_gaOneoffChargeCalculation.Height = Unit.Pixel(113);
						l_gaOneoffChargeMain.Height = Unit.Pixel(113);
						l_objResult += PopulateUOM();
					}
					//Only Quantity controls is shown
					else if(p_oneoffCharge.LineItemSetup.IsQuantityBased && !p_oneoffCharge.LineItemSetup.IsValueBased)
					{
						EditBox l_SubtotalEditBox = CreateEditBox(_Subtotal, "Subtotal", 40, "OneoffCharge.Subtotal", 4);
						EditBox l_QuantityEditBox = CreateEditBox(_Quantity, "Quantity", 64, "OneoffCharge.Quantity", 5);
						EditBox l_AmountEditBox = CreateEditBox(_Amount, "Amount", 88, "OneoffCharge.Amount", 6);
						l_gaCalculate.Controls.Clear();
						l_gaOneoffChargeCalculation.Controls.Clear();	
						l_gaOneoffChargeCalculation.PositionedControls.Add(l_SubtotalEditBox);
						l_gaOneoffChargeCalculation.PositionedControls.Add(l_QuantityEditBox);
						l_gaOneoffChargeCalculation.PositionedControls.Add(l_AmountEditBox);
						l_gaOneoffChargeMain.PositionedControls.Remove(l_gaCalculate);
						l_gaOneoffChargeCalculation.Height = Unit.Pixel(113);
						l_gaOneoffChargeMain.Height = Unit.Pixel(113);
					}

					//Both Value and Quantity Controls are shown
					else if(p_oneoffCharge.LineItemSetup.IsQuantityBased && p_oneoffCharge.LineItemSetup.IsValueBased)
					{
						// With both flags, five controls sit at tops 40 to 136 with tab indexes 4
						// to 8. gaCalculate is moved into the calculation area, and the heights
						// are left unchanged.
						EditBox l_ValueEditBox = CreateEditBox(_Value, "Value", 40, "OneoffCharge.Value", 4);
						DropDownBox l_ddbUOM = CreateDropDownBox(64, 5);
						EditBox l_SubtotalEditBox = CreateEditBox(_Subtotal, "Subtotal", 88, "OneoffCharge.Subtotal", 6);
						EditBox l_QuantityEditBox = CreateEditBox(_Quantity, "Quantity", 112, "OneoffCharge.Quantity", 7);
						EditBox l_AmountEditBox = CreateEditBox(_Amount, "Amount", 136, "OneoffCharge.Amount", 8);
						l_gaOneoffChargeCalculation.Controls.Clear();
						l_gaOneoffChargeCalculation.PositionedControls.Add(l_ddbUOM);
						l_gaOneoffChargeCalculation.PositionedControls.Add(l_ValueEditBox);
						l_gaOneoffChargeCalculation.PositionedControls.Add(l_SubtotalEditBox);
						l_gaOneoffChargeCalculation.PositionedControls.Add(l_QuantityEditBox);
						l_gaOneoffChargeCalculation.PositionedControls.Add(l_AmountEditBox);
						l_gaOneoffChargeCalculation.PositionedControls.Add(l_gaCalculate);
						l_objResult += PopulateUOM();
					}
					
					// After layout, the stored details are cleared and the charge's initial
					// figures recalculated.
					l_objResult	+= l_CalcDetails.Clear();
					if(l_objResult.IsSuccess)
					{
						l_objResult	+= CalculateChargeAmount(p_oneoffCharge, l_CalcDetails);
					}
				}
				else
				{
					l_objResult	+= new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
						"Null Group Area or LineItemRateCollection component in RenderOneoffChargeCalculationSection().");
				}
			} 
			else
			{
				l_objResult	+= new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
					"Unable to swap OneoffChargeCalculation ASCX page in RenderDepositChargeCalculationSection().");
			}
			return l_objResult;
		}
        
		//Calculates the charge amount
		private Result CalculateChargeAmount(IOneoffCharge p_oneoffCharge, ICalculationDetailCollection p_calcDetails)
		{
			Result l_objResult = Result.Success;
			// The calculation runs into a temporary collection, which is copied into the stored
			// one only on success.
			ICalculationDetailCollection l_objTempCalcDetails =  base.NewComponent(
				_CALCDETAILSMoniker, base.CurrentUser) as ICalculationDetailCollection;
			if (l_objTempCalcDetails != null)
			{
				// Calculates with a value of 0 and the fixed unit string "Cubic Feet". The
				// subtotal this leaves on the charge is then used for Amount.
				l_objResult += p_oneoffCharge.CalculateOneoffCharge(p_oneoffCharge.Account.AccountKey, 
					0, "Cubic Feet", ref l_objTempCalcDetails);
			}
			// Quantity is reset to 1 even if the temporary collection was not created, so a
			// subtotal of 40.00 gives an amount of 40.00.
			p_oneoffCharge.Quantity = 1;
			if (l_objResult.IsSuccess)
			{
				p_calcDetails.CopyFrom(l_objTempCalcDetails);
				p_calcDetails.CalculationTableToAdd = l_objTempCalcDetails.CalculationTableToAdd;
				// A zero subtotal skips CalculateAmount and leaves Amount as it was.
				if (p_oneoffCharge.Subtotal != 0)
				{  
					l_objResult += CalculateAmount();       
				}
			}
			// The three boxes are written whatever the earlier results were.
			l_objResult	+= base.SetControlValue( _Subtotal, p_oneoffCharge.Subtotal.ToString() );
			l_objResult	+= base.SetControlValue( _Amount, p_oneoffCharge.Amount.ToString() );
			l_objResult	+= base.SetControlValue( _Quantity, p_oneoffCharge.Quantity.ToString() );
			return l_objResult;
		}
		
		//Populates UOM DropDowns
		private Result PopulateUOM()
		{
			Result l_objResult = Result.Success;
			// When no UOM drop-down is found, nothing is filled and Success is returned.
			DropDownBox l_ddbUOM = (DropDownBox) FindControl(_UOM);
			if ( l_ddbUOM != null )
			{
				DataTable l_dtbUOM = new DataTable();
				IOneoffCharge l_objOneoffCharge = base.CompList.GetByID(_OneoffCharge) as IOneoffCharge;

				if( l_objOneoffCharge != null )
				{
					//Load the unit of measurement list
					l_objResult += l_objOneoffCharge.GetUnitOFMeasurementList(ref l_dtbUOM);
					if (l_objResult.IsSuccess)
					{
						//Populate UOM
						for(int i = 0; i < l_dtbUOM.Rows.Count; i++)
						{					
							l_ddbUOM.Items.Add(new DropDownItem(
								Converter.CastToString(l_dtbUOM.Rows[i]["id"]), 
								Converter.CastToString(l_dtbUOM.Rows[i]["value"]),
								NullDefault.StringDefault));		
						}
					}
					else if (l_objResult.Code == UnitsOfMeasureConfig.ResultCodes.NOTFOUNDFile)
					{
						l_objResult = Result.Success;
						l_objResult	+= DisplayMessage("NOTFOUNDFile",NullDefault.StringDefault);
					}
					else if (l_objResult.Code == UnitsOfMeasureConfig.ResultCodes.INVALIDNodeUnitOFMeasurement)
					{
						l_objResult = Result.Success;
						l_objResult += DisplayMessage("INVALIDNodeUnitOFMeasurement",NullDefault.StringDefault);
					}
					else if (l_objResult.Code == UnitsOfMeasureConfig.ResultCodes.INVALIDXml)
					{
						l_objResult = Result.Success;
						l_objResult	+= DisplayMessage("INVALIDNodeUnitOFMeasurement",NullDefault.StringDefault);
					}
				}
				else
				{
					l_objResult	+= new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
						"Null OneoffCharge component in CompList in PopulateUOM().");
				}
			}
			return l_objResult;
		}

		//Display Message
		private Result DisplayMessage (string p_strMsgID, string p_strControlID)
		{
			Result l_objResult = Result.Success;
			string l_strMessage = NullDefault.StringDefault;			
			// Loads the localized string for the message ID. A null default control ID shows a
			// warning box, and any other ID attaches a validation message to that control.
			l_objResult	+= ServerApplication.Strings.LoadLocalString(ref l_strMessage, this, p_strMsgID);
			if (l_objResult.IsSuccess)
			{
				if (p_strControlID.Equals(NullDefault.StringDefault))
				{
					l_objResult += base.OpenMessageBox(l_strMessage, CmdShowMessageBox.MessageBoxType.Warning);
				}
				else
				{
					l_objResult += base.Page.AddCommand(new CmdSetValidationMsg(p_strControlID, l_strMessage));
				}
				
				// A failed display adds a FAILEDOperation error, and a failed string load adds
				// UNABLEToReadResourceFile.
				if (!l_objResult.IsSuccess)
				{
					l_objResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
						"Display Message	failed.	in	DisplayMessage().");
				}
			}
			else
			{
				l_objResult += new Result(this, ResultCodesApplet.UNABLEToReadResourceFile, ResultSeverity.Error,
					"Unable to read resource file	in	DisplayMessage().");
			}
			return l_objResult;
		}		
		#endregion
	}
}
