/*
 * Drives a web info-viewer window that shows one one-off charge: a header with bill number, line
 * item code and print text, plus Summary, Calculation and Rate Table tabs built at runtime. The
 * selected charge key is kept in applet state under _SVOneoffChargeKey. InitView and the
 * previous/next handlers write that key, and LoadOneoffCharge and LoadLineItemRates read it to
 * load the two components that SetDefaultValues registers in CompList. InitialLoad loads the
 * charge, renders the header and loads the rates, hiding the Rate Table tab when there are none.
 * Each tab click loads its user control with FillTab, then fills it with group areas, labels and
 * read-only edit boxes created through DynamicGUI and small factory helpers. Failures are not
 * thrown; they are added to a Result as warnings, and most steps run only while the accumulated
 * Result is still successful.
 */
#region System

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Web;
using System.Web.UI.WebControls;

#endregion

#region Welririx

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Billing;
using Welririx.Resources;
using Welririx.Resources.RateTable;
using Label = Welririx.UI.Web.Controls.Label;


#endregion

namespace Welririx.Billing
{
    #region OneOff Component Interface

    /// <summary>
    /// Info viewer applet that displays a single one-off charge.
    /// </summary>
    public class OneoffChargeInfoViewerApplet : Welririx.UI.Web.InfoViewerApplet
    {
        #region VisualApplet Enumerated Type(s)

        #region Result Codes

        /// <summary>
        /// Codes carried by the warning Results this applet adds, one per failure path: control not
        /// found, missing bill key, missing charge key, missing component, missing CompList entry,
        /// missing grid state, or failed load. NULLComponent is also the code used for a null key
        /// in the previous and next handlers. Every Result built with these codes uses
        /// ResultSeverity.Warning, so the code value is what tells the paths apart.
        /// </summary>
        public struct ResultCodesApplet
        {
            public const long NOTFOUNDControl	= 0;
            public const long NULLBillKey		= 1;
            public const long NULLOneoffChargeKey = 2;
            public const long NULLComponent		= 3;
            public const long NULLComplist		= 4;
            public const long NULLGridState		= 5;
            public const long FAILEDLoad		= 6;		
        }
    

        #endregion

        #endregion

        #region Private Variables

        /// <summary>
        /// IDs under which SetDefaultValues stores the two components in CompList and under which
        /// every loader and renderer fetches them with GetByID; the Add and GetByID strings must
        /// match or lookups return null and report NULLComplist.
        /// </summary>
        private const string _ONEOFFCHARGE				= "OneoffCharge";
        private const string _LINEITEMRATES				= "LineItemRateCollection";

        /// <summary>
        /// Monikers passed to ServerApplication.NewComponent; the rate table detail moniker creates
        /// a fresh detail component for every range-type rate item rendered on the Rate Table tab.
        /// </summary>
        private const string _ONEOFFCHARGE_Moniker		= "Welririx.Billing.OneoffCharge";
        private const string _LINEITEMRATES_Moniker		= "Welririx.Billing.LineItemRateCollection";
        private const string _LINEITEM_Moniker			= "Welririx.Billing.LineItem";
        private const string _RATETABLEDETAIL_Moniker	= "Welririx.Resources.RateTable.RateTableDetail";
        
        /// <summary>
        /// Applet monikers handed to CallChildApplet, one from the bill number link and one from a
        /// click on the rate grid.
        /// </summary>
        private const string _BILLINFOVIEWER_Applet		= "Welririx.Billing.BillInfoViewerApplet";
        private const string _RATETABLEDETAIL_Applet	= "Welririx.Resources.RateTable.ManageRateTableDetailApplet";
    
        /// <summary>
        /// Page and user-control file names; each is joined to PagePath with a slash before use,
        /// and the .ascx files are loaded into the viewer by SwapView or FillTab.
        /// </summary>
        private const string _ONEOFFCHARGE_InfoViewerPage					= "OneoffChargeInfoViewer.aspx";
        private const string _ONEOFFCHARGE_CommonInformationPage			= "OneoffChargeInfoViewerInformation.ascx";
        private const string _ONEOFFCHARGE_SummaryPage						= "OneoffChargeInfoViewerSummary.ascx";
        private const string _ONEOFFCHARGE_SummaryInformationPage			= "OneoffChargeInfoViewerSummaryInformation.ascx";
        private const string _ONEOFFCHARGE_CalculationPage					= "OneoffChargeInfoViewerCalculation.ascx";
        private const string _ONEOFFCHARGE_RateTablePage					= "OneoffChargeInfoViewerRateTable.ascx";
        private const string _ONEOFFCHARGE_TabControlPage					= "OneoffChargeInfoViewerTabControl.ascx";
    
        /// <summary>
        /// Pixel width and height passed to OpenWindow when InitView opens the viewer.
        /// </summary>
        private const int	_WIDTH_OneoffCharge_INFOVIEWERPage				= 750;
        private const int	_HEIGHT_OneoffCharge_INFOVIEWERPage				= 672;

        /// <summary>
        /// Server IDs of group areas that the loaded user controls must contain; FindControl
        /// locates them by exact ID, and a missing one adds a NOTFOUNDControl warning and skips
        /// that section.
        /// </summary>
        private const string _ONEOFFCHARGE_INFORMATIONGroupArea				= "gaOneoffChargeInformation";
        private const string _SUMMARY_STATUSGroupArea						= "gaSummaryStatus";
        private const string _SUMMARY_PAYMENTGroupArea						= "gaPaymentInformation";		
        private const string _RATETABLE_DETAILGroupArea						= "gaRateDetail";		
    
        private const string _SUMMARY_INFORMATIONUccControl					= "uccSummaryInformation";
        private const string _ONEOFFCHARGE_COMMONUccControl					= "uccOneoffChargeInformation";
        private const string _TABCONTROLUccControl							= "uccTabControl";
            
        /// <summary>
        /// ID of the grid that receives the single rate table setup row and whose selected key
        /// OnClickRateCode reads.
        /// </summary>
        private const string _ONEOFFCHARGE_RateTabGrid						= "dgRateInformation";

        /// <summary>
        /// Amount edit box on the Calculation tab; its value is set through a containing-name
        /// lookup and the same box is then found by exact ID to set its tooltip.
        /// </summary>
        private const string _CALCULATION_AMOUNTEditbox						= "ebAmount";
        private const string _SUMMARY_PRINCIPALEditbox						= "ebPrincipalCharges";
        private const string _SUMMARY_PENALTYEditbox						= "ebPenalty";
        private const string _SUMMARY_ADJUSTMENTSEditbox					= "ebAdjustments";
        private const string _SUMMARY_PAYMENTEditbox						= "ebPayments";
        private const string _SUMMARY_UNPAIDEditbox							= "ebUnpaidBalances";	
        private const string _ONEOFFCHARGE_TabControl				        = "tabOneoffCharge";
        
        /// <summary>
        /// State keys: the charge key is written as an int and read back through
        /// GetIntSessionValue; the bill key is written by LoadData and read by OnClickBillNo.
        /// CleanUpStateSettings clears both.
        /// </summary>
        private const string _SVOneoffChargeKey								= "OneoffChargeKey"; 
        private const string _SVBillkey										= "BILLKEY"; 

        /// <summary>
        /// Icon shown on the DETAIL group areas and on the final-calculation group areas of the
        /// Rate Table tab.
        /// </summary>
        private const string _ICONURL_RATETABLEDETAIL_GroupArea				= "Billing/OneoffCharge/32x32_RateTableDetail.gif";    


        #endregion

        #region Public Properties

        /// <summary>
        /// Window URL opened by InitView, built from the base applet's PagePath and the viewer page
        /// name.
        /// </summary>
        protected override string PageUrl
        {
            get { return PagePath + "/" + _ONEOFFCHARGE_InfoViewerPage; }
        }

        #endregion
        
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public OneoffChargeInfoViewerApplet():base()
        {
        }

        #endregion

        #region Public Functions
        #region State

        /// <summary>
        /// Instantiate any module objects and run any initialization code.
        /// This method will only be called once per user session.  Succeeding hits will cause the
        /// page event handler to attempt to restore the module instance from session.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            // Initalize your return result
            Result retStatus = Result.Success;

            // Set up the return success.
            retStatus += base.SetDefaultValues();

            // Components are created only when the base setup succeeded. If NewComponent returns
            // null or an object of another type, the as-cast yields null and nothing is
            // registered, so later GetByID lookups return null and report NULLComplist instead of
            // throwing.
            if (retStatus.IsSuccess)
            {
                IOneoffCharge	myoneoffCharge			= ServerApplication.NewComponent(_ONEOFFCHARGE_Moniker, this.CurrentUser) as IOneoffCharge;
                if (myoneoffCharge != null)
                {
                    // Registered under _ONEOFFCHARGE so LoadData, the tab renderers and
                    // RenderRateTableTab all fetch this same instance on later requests.
                    this.CompList.Add(myoneoffCharge,_ONEOFFCHARGE);
                } // if component is not null         
                ILineItemRateCollection myLineItemRates			= ServerApplication.NewComponent(_LINEITEMRATES_Moniker, this.CurrentUser) as ILineItemRateCollection;
                if (myLineItemRates != null)
                {
                    // Registered under _LINEITEMRATES; GetLineItemRatesForOneOffCharge and
                    // OnClickRateTableTab reload this instance with the current state key rather
                    // than creating a new one.
                    this.CompList.Add(myLineItemRates,_LINEITEMRATES);
                } // if component is not null
            } // if return status is good
            return retStatus;
        }
        
        /// <summary>
        /// Cleanup any state information before leaving the page.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
             // Both state values are cleared before the base cleanup so that the next load reads
             // no leftover charge or bill key from an earlier view.
             this.ClearStateValue(_SVOneoffChargeKey); 
             this.ClearStateValue(_SVBillkey); 
             base.CleanUpStateSettings();
        }
        #endregion


        /// <summary>
        /// Perform the necessary steps to get all data loaded in to the component
        /// and then open up the One-off Infoviewer.
        /// </summary>
        /// <param name="p_oneoffChargeKey">Identifier for One-off</param>
        public Result InitView(object p_oneoffChargeKey)
        {
            Result retStatus = Result.Success;
           
            // The window opens only when the current user passes this HasAccess check; without
            // access the method returns Success and does nothing, so callers cannot tell a denial
            // from success by the Result alone.
            if (CurrentUser.HasAccess(9958))
            {
                if (p_oneoffChargeKey != null)
                {
                    // InitInfoViewer receives the raw key together with the one-off component ID;
                    // the key is saved to state only after this call succeeds.
                    retStatus += InitInfoViewer(p_oneoffChargeKey, _ONEOFFCHARGE);              
                    if(retStatus.IsSuccess)
                    {        
                        // Stored as an int because LoadOneoffCharge and LoadLineItemRates read it
                        // back with GetIntSessionValue. It is saved before OpenWindow, so the
                        // page's InitialLoad finds it when LoadData runs.
                        int	key = Converter.CastToInt(p_oneoffChargeKey);
                        SaveStateValue( _SVOneoffChargeKey, key );
                        retStatus += OpenWindow(this.PageUrl, _WIDTH_OneoffCharge_INFOVIEWERPage, _HEIGHT_OneoffCharge_INFOVIEWERPage);
                    }// if is success
                }// if params not null
                else
                {
                    // A null key produces a NULLOneoffChargeKey warning, and no window is opened.
                    retStatus += new Result(this, ResultCodesApplet.NULLOneoffChargeKey, ResultSeverity.Warning, "NULL One-off key in InitView()");
                }
            } // if has access
            return retStatus;
        }


        /// <summary>
        /// Initial load entry point for the applet when the page loads.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result retStatus = Result.Success;

            // Base class initial load method
            retStatus += base.InitialLoad();

            // Each later step runs only if all earlier ones succeeded: the header needs the
            // strings LoadData returns, and the rates load uses the same state key.
            if (retStatus.IsSuccess)
            {                
                String billNo				=NullDefault.StringDefault;
                String printText			=NullDefault.StringDefault;
                String lineItem				=NullDefault.StringDefault;

                // LoadData loads the charge by the state key and returns bill number, print text
                // and line item code. Any value it cannot fill stays NullDefault.StringDefault,
                // which the header renderer treats as absent.
                retStatus += LoadData(out billNo, out printText, out lineItem); 

                if(retStatus.IsSuccess)
                {                    
                    // The argument order differs from LoadData's out order: here it is bill
                    // number, line item, then print text.
                    retStatus += RenderOneoffChargeInformationSection(billNo,lineItem,printText);
                    if (retStatus.IsSuccess)
                    {
                        // Loads the rates now so the Rate Table tab can be hidden on first display
                        // when the charge has none.
                        retStatus += GetLineItemRatesForOneOffCharge();
                    }// if retStatus is success
                } // if is success                
            }// if is success
            return retStatus; 
        }

        /// <summary>
        /// PreviousButton handler - selects the previous key in the generic
        /// key index.  If at beginning (or off the list going backwards), resets
        /// the list to the last page and selects the last item on the resulting page.
        /// </summary>
        public override Result InfoPreviousButtonClicked( object p_objOneoffChargeKey, bool p_bWindowClosed )
        {
            Result retStatus = Result.Success;

            // A null key adds a NULLComponent warning and skips the base navigation entirely.
            if (p_objOneoffChargeKey != null)        
            {
                // The base handler runs first; this applet then reloads using the same key object
                // it was given.
                retStatus += base.InfoPreviousButtonClicked(p_objOneoffChargeKey,p_bWindowClosed);
                if (retStatus.IsSuccess)
                {
                    // After a successful base call, a key whose string form equals
                    // NullDefault.StringDefault is ignored, leaving the current display unchanged.
                    if (Converter.CastToString(p_objOneoffChargeKey) != NullDefault.StringDefault)
                    {
                        int	key			   =Converter.CastToInt(p_objOneoffChargeKey);
                        String billNo				=NullDefault.StringDefault;
                        String printText			=NullDefault.StringDefault;
                        String lineItem				=NullDefault.StringDefault;
                        // The new key must be in state before LoadData, which reads it through
                        // LoadOneoffCharge; LoadData then overwrites the saved bill key from the
                        // new charge's first transaction.
                        SaveStateValue( _SVOneoffChargeKey, key );       
                        retStatus += LoadData(out billNo, out printText, out lineItem); 
                        if(retStatus.IsSuccess)
                        {                    
                            // Only the header section is re-rendered here; the rates are not
                            // reloaded and the Rate Table tab visibility is not recomputed.
                            retStatus += RenderOneoffChargeInformationSection(billNo,lineItem,printText);
                        } // if IS Success
                    } // if p_objOneoffChargeKey is no equal to NullDefault
                } // if Success
            } //if p_objOneoffChargeKey is not null
            else
            {
                retStatus +=new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Warning, 
                    "NULL One-off in InfoPreviousButtonClicked().");
            }
            return retStatus;
        }

        /// <summary>
        /// next button handler - selects the next key in the generic
        /// key index.  If at end (or off the list going forwards), resets
        /// the list to the first page and selects the first item on the resulting page.
        /// </summary>
        public override Result InfoNextButtonClicked( object p_objOneoffChargeKey, bool p_bWindowClosed )
        {
            Result retStatus = Result.Success;

            if (p_objOneoffChargeKey != null)        
            {                
                // Same flow as InfoPreviousButtonClicked: base navigation first, then, for a
                // non-default key, a state update, a reload and a header re-render.
                retStatus += base.InfoNextButtonClicked(p_objOneoffChargeKey,p_bWindowClosed);
                if (retStatus.IsSuccess)
                {
                    if (Converter.CastToString(p_objOneoffChargeKey) != NullDefault.StringDefault)
                    {
                        int	key	           =Converter.CastToInt(p_objOneoffChargeKey);
                        String billNo				=NullDefault.StringDefault;
                        String printText			=NullDefault.StringDefault;
                        String lineItem				=NullDefault.StringDefault;
                        // Saving the key before LoadData is required, because LoadOneoffCharge
                        // reads the key only from state.
                        SaveStateValue( _SVOneoffChargeKey, key );  
                        retStatus += LoadData(out billNo, out printText, out lineItem); 
                        if(retStatus.IsSuccess)
                        {                    
                            retStatus += RenderOneoffChargeInformationSection(billNo,lineItem,printText);
                        } // if is success
                    } // if p_objOneoffChargeKey is no equal to NullDefault
                } // if is Success
            }// if p_objOneoffChargeKey is not null
            else
            {
                // A null key reports NULLComponent, matching the previous-button handler.
                retStatus +=new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Warning, 
                    "NULL One-off in InfoNextButtonClicked().");
            }
            return retStatus;
        }
        #region OnClick Events

        /// <summary>
        /// Called when the user clicks on the "Summary tab".
        /// If the Summary Tab is selected,the uccSummaryInformation Control is loaded (if
        /// it is not already loaded) and the summary information is rendered to display
        /// </summary>
        public Result OnClickSummaryTab( params Object[] p_Keys )
        {
            Result retStatus = Result.Success;           

            // Runs only when the key array's length exceeds NullDefault.IntDefault; otherwise it
            // returns Success without loading the tab. Only the first key is used, converted to a
            // string.
            if (p_Keys.Length > NullDefault.IntDefault)
            {
                // FillTab loads the summary user control into the tab named by VContext.SourceID;
                // the status and payment group areas it contains must exist before
                // RenderSummaryTab looks them up.
                retStatus += FillTab(VContext.SourceID, Converter.CastToString(p_Keys[0]),
                    this.PagePath + "/" + _ONEOFFCHARGE_SummaryPage);

                if (retStatus.IsSuccess)
                {
                    retStatus += RenderSummaryTab();
                }	

            } // if keys are passed in
                
            return retStatus;
        }

        /// <summary>
        /// Called when the user clicks on the "Calculation tab".
        /// If the Calculation Tab is selected,the uccCalculationInformation Control is loaded (if
        /// it is not already loaded) and the calculation information is rendered to display
        /// </summary>
        public Result OnClickCalculationTab( params Object[] p_Keys )
        {
            Result retStatus = Result.Success;           

            if (p_Keys.Length > NullDefault.IntDefault)
            {
                // Loads the calculation control, which must contain ebAmountCaption and ebAmount
                // for RenderCalculationTab to fill.
                retStatus += FillTab(VContext.SourceID, Converter.CastToString(p_Keys[0]),
                    this.PagePath + "/" + _ONEOFFCHARGE_CalculationPage);

                if (retStatus.IsSuccess)
                {
                    retStatus += RenderCalculationTab();
                }	

            } // if keys are passed in
                
            return retStatus;
        }


        /// <summary>
        /// Called when the user clicks on the "RateTable tab".
        /// If the RateTable Tab is selected,the rate table Control is loaded (if
        /// it is not already loaded) and the RateTable information is rendered to display
        /// </summary>
        public Result OnClickRateTableTab( params Object[] p_Keys )
        {
            Result retStatus = Result.Success;           

            if (p_Keys.Length > NullDefault.IntDefault)
            {
                // The rate table control supplies the grid and the gaRateDetail group area that
                // RenderRateTableTab fills.
                retStatus += FillTab(VContext.SourceID, Converter.CastToString(p_Keys[0]),
                    this.PagePath + "/" + _ONEOFFCHARGE_RateTablePage);

                if (retStatus.IsSuccess)
                {
                    ILineItemRateCollection myLineItemRates =  CompList.GetByID(_LINEITEMRATES) as ILineItemRateCollection;	
                    if (myLineItemRates != null)
                    {            
                        // Rates are reloaded on every click using the state key, so the tab
                        // reflects the charge currently in state even after previous/next
                        // navigation.
                        retStatus += LoadLineItemRates(myLineItemRates);

                        if (retStatus.IsSuccess)
                        {
                            retStatus += RenderRateTableTab(myLineItemRates);
                        }
                        else
                        {
                            // On a failed load, this FAILEDLoad warning is added on top of
                            // whatever Result Load itself returned, and nothing is rendered.
                            retStatus += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Warning, 
                                "Load Failed for LineItem Rates in OnClickRateTableTab().");
                        }
                    } // if component is not null
                    else
                    {
                        retStatus+=new Result (this, ResultCodesApplet.NULLComplist, ResultSeverity.Warning, 
                            "NULL LineItemRateCollection component in Complist in OnClickRateTableTab().");
                    }
                }	

            } // if keys are passed in
                
            return retStatus;
        }

        /// <summary>
        /// OnClickRateCode() - is called when the user selects one of the ratecode row in the grid
        /// control.  This Call will call a child applet and passes the Ratecode key 
        /// </summary>
        public Result OnClickRateCode()
        {
            Result retStatus = Result.Success;

            // Finds the grid's state by a control name containing dgRateInformation; a null result
            // adds NULLGridState and no child applet is called.
            GridState grdViewState = GetControlValueContaining(_ONEOFFCHARGE_RateTabGrid) as GridState;
            if (grdViewState != null)
            {
                // The selected row key is converted to an int and handed to the rate table detail
                // applet as its argument.
                int RateTableSetupKey = Converter.CastToInt( grdViewState.SelectedKey);
                retStatus += CallChildApplet(_RATETABLEDETAIL_Applet, null, RateTableSetupKey);        
            }	
            else
            {
                retStatus +=new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Warning,
                    "NULL GridState in onClickRateCode().");
            }

            return retStatus;
        }

    
        /// <summary>
        /// Loads the LineItemRateCollection component for the oneoffcharge object.
        /// </summary>
        private Result GetLineItemRatesForOneOffCharge()
        {
            Result retStatus = Result.Success;
                
            // Uses the same CompList instance that OnClickRateTableTab reloads later, so both see
            // the rates for the key currently in state.
            ILineItemRateCollection myLineItemRates			= CompList.GetByID(_LINEITEMRATES) as ILineItemRateCollection;	
            if (myLineItemRates != null)
            {            
                // Loads by the charge key in state; the count check below is made only after a
                // successful load.
                retStatus += LoadLineItemRates(myLineItemRates);
                if (retStatus.IsSuccess)
                {
                    // Only if there is 1 (or more) records returned to prevent empty
                    // grid rendering when pressing next/prev buttons.
                    if (myLineItemRates.Count <= NullDefault.IntDefault)
                    {
                        // Hide RateTable Tab 
                        retStatus += Page.AddCommand(new CmdShowTab( GetDecoratedName(_ONEOFFCHARGE_TabControl), "RateTabletab", false));
                    } // if myLineItemRates.count is <= NullDefault
                } // if retStatus is success
                else
                {
                    retStatus += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Warning, 
                        "Load Failed for LineItem Rates in OnClickRateTableTab().");
                }
            } // if component is not null
            else
            {
                retStatus+=new Result (this, ResultCodesApplet.NULLComplist, ResultSeverity.Warning, 
                    "NULL LineItemRateCollection component in Complist in OnClickRateTableTab().");
            }
            return retStatus;
        }

        #endregion
        #endregion
  
        #region Private Functions
            
        /// <summary>
        /// Creates the DataTable.
        /// </summary>
        private DataTable CreateDataTable() 
        {
            // Column order must match the object array added in RenderRateTableInformationSection:
            // rate code, effective date, amount, setup key. The date is stored as a preformatted
            // string, and the amount column is decimal, so the value added there must convert to
            // decimal or DataRowCollection.Add throws.
            DataTable dt		= new DataTable();
        
            dt.Columns.Add( new DataColumn( "gcRateCode", typeof( string ) ) );
            dt.Columns.Add( new DataColumn( "gcEffectiveDate", typeof( string ) ) );
            dt.Columns.Add( new DataColumn( "gcStandardAmount", typeof( decimal ) ) );
            dt.Columns.Add( new DataColumn( "gcRateTableSetupKey", typeof( int ) ) );

            return dt;
        }

        /// <summary>
        /// Create EditBox for runtime rendering
        /// </summary>
        /// <returns>Resolved EditBox</returns>
        private EditBox CreateEditBox( string p_strID, bool p_bIsEnabled, 
            int p_iLabelOffSet, string p_strLabelText, int p_iWidth, 
            object p_oTextValue, string p_strLabelTip, EditBox.TextFormats p_ebFormat,
            short p_iDecimalPlaces)
        {
            // Builds an edit box from its arguments; the caller must still add it to a parent's
            // PositionedControls for it to render.
            EditBox	retEditBox = new EditBox();
            retEditBox.ID				= p_strID;
            retEditBox.Enabled			= p_bIsEnabled;
            retEditBox.LabelOffset		= Unit.Pixel(p_iLabelOffSet);
            retEditBox.LabelText		= p_strLabelText;
            retEditBox.Width			= p_iWidth;
            retEditBox.LabelTip			= p_strLabelTip;
            retEditBox.FormatType		= p_ebFormat;
            retEditBox.DecimalPlaces	= p_iDecimalPlaces;

            String strValue = NullDefault.StringDefault;
            // For ShortDate the value must be a boxed DateTime, or the cast throws
            // InvalidCastException; a value equal to NullDefault.DateTimeDefault shows as the
            // default string rather than a date. Every call in this class passes a numeric format,
            // so only the else branch runs here.
            if (p_ebFormat == EditBox.TextFormats.ShortDate)
            {
                DateTime dateValue  =(DateTime)p_oTextValue;
                if (dateValue != NullDefault.DateTimeDefault)
                {
                    strValue = dateValue.ToShortDateString();
                }
                else
                {
                    strValue = NullDefault.StringDefault;
                }
            }
            else
            {
                // Non-date formats take the value's string form; callers already pass strings
                // built with Converter.CastToString.
                strValue = Converter.CastToString(p_oTextValue);
            }
            retEditBox.Text				= strValue;
            return retEditBox;
        }
    
        /// <summary>
        /// Builds a group area with table auto-layout; callers pass an empty title and icon for
        /// frame-only areas that just position other areas.
        /// </summary>
        private GroupArea CreateGroupArea( string p_strID, string p_strTitle, string p_strIconUrl,
            bool p_bFollowRightEdge, bool p_bFollowBottomEdge, int p_iWidth)
        {
            GroupArea retGroupArea			=new GroupArea();
            retGroupArea.ID					= p_strID;
            retGroupArea.Title				= p_strTitle;
            retGroupArea.IconUrl			= p_strIconUrl;
            retGroupArea.FollowsBottomEdge	= p_bFollowBottomEdge;
            retGroupArea.FollowsRightEdge	= p_bFollowRightEdge;
            retGroupArea.LayoutStyle		= GroupArea.AutoLayoutStyle.Table;
            // A width equal to NullDefault.IntDefault leaves Width unset, so the group area keeps
            // its own default sizing.
            if (p_iWidth  != NullDefault.IntDefault)
            {
                retGroupArea.Width			=Unit.Pixel(p_iWidth);
            }
            return retGroupArea;
        }


        /// <summary>
        /// CreateLabel - Create Label for runtime rendering
        /// </summary>
        /// <param name="p_strID">Element ID</param>
        /// <param name="p_strText">Label Text</param>
        /// <param name="p_strInfoViewer">Info viewer to display from the Label</param>
        /// <param name="p_iWidth">Width of the Label</param>
        /// <param name="p_strTooltip">String to display when the mouse moves over the label</param>
        /// <returns>Resolved Label</returns>
        private Label CreateLabel( string p_strID, string p_strText, 
            string p_strInfoViewer, int p_iWidth, string p_strTooltip )
        {
            Label retLabel			=new Label();
            retLabel.ID				= p_strID;
            retLabel.Text			= p_strText;
            // Text is rendered as inner HTML, so callers can embed bold tags, line breaks and
            // non-breaking space entities; for that reason free text from data is passed through
            // HttpUtility.HtmlEncode by the caller before it reaches this label.
            retLabel.SetInnerHtml	= true;
            // As with group areas, a width equal to NullDefault.IntDefault leaves the label at its
            // default width.
            if (p_iWidth  != NullDefault.IntDefault)
            {
                retLabel.Width		=p_iWidth;
            }
            // InfoViewer takes the given string; every call in this class passes an empty string.
            retLabel.InfoViewer		=p_strInfoViewer;
            retLabel.ToolTip		=p_strTooltip;
            return retLabel;
        }

        /// <summary>
        /// Gets an integer Session value
        /// </summary>
        /// <returns>integer Session value</returns>
        private int	GetIntSessionValue(object p_objValue)
        {
            // Converts a state value to an int, with null mapping to NullDefault.IntDefault, so
            // callers get that default when no key was ever saved.
            int myInt				= NullDefault.IntDefault;
            if (p_objValue != null)
            {                
                myInt				= Converter.CastToInt(p_objValue);
            }                    
            return myInt;
        }

        /// <summary>
        /// Returns the step rate given a step number and a RateTableDetail.
        /// The valid values for stepNumber are int 1..10.
        /// </summary>
        private double GetStepRate( int p_iStepNo , IRateTableDetail p_objRateTableDetail)
        {
            // Step numbers outside 1..10 match no case and return NullDefault.DoubleDefault.
            // RenderRateTableRangeDetailStep passes steps 1 through NumberOfSteps, so any step
            // past ten would show that default.
            double rate						= NullDefault.DoubleDefault;
            switch(p_iStepNo)
            {
                case 1:  rate					=p_objRateTableDetail.RateForStep1;
                    break;
                case 2:  rate					=p_objRateTableDetail.RateForStep2;
                    break;
                case 3:  rate					=p_objRateTableDetail.RateForStep3;
                    break;
                case 4:  rate					=p_objRateTableDetail.RateForStep4;
                    break;
                case 5:  rate					=p_objRateTableDetail.RateForStep5;
                    break;
                case 6:  rate					=p_objRateTableDetail.RateForStep6;
                    break;
                case 7:  rate					=p_objRateTableDetail.RateForStep7;
                    break;
                case 8:  rate					=p_objRateTableDetail.RateForStep8;
                    break;
                case 9:  rate					=p_objRateTableDetail.RateForStep9;
                    break;
                case 10: rate					=p_objRateTableDetail.RateForStep10;
                    break;
            }
            return rate;
        }

        /// <summary>
        /// Returns the step qunatity given a step number and a RateTableDetail.
        /// The valid values for stepNumber are int 1..10.
        /// </summary>
        private double GetStepQuantity( int p_iStepNo , IRateTableDetail p_objRateTableDetail)
        {
            // Same mapping as GetStepRate, but reads the RateStepN fields of the rate table
            // detail, shown in the Quantity column; out-of-range steps give
            // NullDefault.DoubleDefault.
            double qty						= NullDefault.DoubleDefault;
            switch(p_iStepNo)
            {
                case 1:  qty					=p_objRateTableDetail.RateStep1;
                    break;
                case 2:  qty					=p_objRateTableDetail.RateStep2;
                    break;
                case 3:  qty					=p_objRateTableDetail.RateStep3;
                    break;
                case 4:  qty					=p_objRateTableDetail.RateStep4;
                    break;
                case 5:  qty					=p_objRateTableDetail.RateStep5;
                    break;
                case 6:  qty					=p_objRateTableDetail.RateStep6;
                    break;
                case 7:  qty					=p_objRateTableDetail.RateStep7;
                    break;
                case 8:  qty					=p_objRateTableDetail.RateStep8;
                    break;
                case 9:  qty					=p_objRateTableDetail.RateStep9;
                    break;
                case 10: qty					=p_objRateTableDetail.RateStep10;
                    break;
            }
            return qty;
        }

        /// <summary>
        /// Returns the charge given a step number and a LineItemRate.
        /// The valid values for stepNumber are int 1..10.
        /// </summary>
        private decimal GetStepCharge( int p_iStepNo , ILineItemRate p_objLineItemRate)
        {
            // Reads the per-step charge from the line item's CalculationDetail, not from the rate
            // table detail, so the value is what was calculated for this charge; steps outside
            // 1..10 return NullDefault.DecimalDefault.
            decimal charge						= NullDefault.DecimalDefault;
            switch(p_iStepNo)
            {
                case 1:  charge					=p_objLineItemRate.CalculationDetail.FirstStepCharge;
                    break;
                case 2:  charge					=p_objLineItemRate.CalculationDetail.SecondStepCharge;
                    break;
                case 3:  charge					=p_objLineItemRate.CalculationDetail.ThirdStepCharge;
                    break;
                case 4:  charge					=p_objLineItemRate.CalculationDetail.FourthStepCharge;
                    break;
                case 5:  charge					=p_objLineItemRate.CalculationDetail.FifthStepCharge;
                    break;
                case 6:  charge					=p_objLineItemRate.CalculationDetail.SixthStepCharge;
                    break;
                case 7:  charge					=p_objLineItemRate.CalculationDetail.SeventhStepCharge;
                    break;
                case 8:  charge					=p_objLineItemRate.CalculationDetail.EighthStepCharge;
                    break;
                case 9:  charge					=p_objLineItemRate.CalculationDetail.NinthStepCharge;
                    break;
                case 10: charge					=p_objLineItemRate.CalculationDetail.TenthStepCharge;
                    break;
            }
            return charge;
        }

        /// <summary>
        /// Returns the step usage given a step number and a LineItemRate.
        /// The valid values for stepNumber are int 1..10.
        /// </summary>
        private double GetStepUsage( int p_iStepNo , ILineItemRate p_objLineItemRate)
        {
            // Per-step usage from CalculationDetail, shown in the Billed Usage column; steps
            // outside 1..10 return NullDefault.DoubleDefault.
            double usage						= NullDefault.DoubleDefault;
            switch(p_iStepNo)
            {
                case 1:  usage					=p_objLineItemRate.CalculationDetail.FirstStepUsage;
                    break;
                case 2:  usage					=p_objLineItemRate.CalculationDetail.SecondStepUsage;
                    break;
                case 3:  usage					=p_objLineItemRate.CalculationDetail.ThirdStepUsage;
                    break;
                case 4:  usage					=p_objLineItemRate.CalculationDetail.FourthStepUsage;
                    break;
                case 5:  usage					=p_objLineItemRate.CalculationDetail.FifthStepUsage;
                    break;
                case 6:  usage					=p_objLineItemRate.CalculationDetail.SixthStepUsage;
                    break;
                case 7:  usage					=p_objLineItemRate.CalculationDetail.SeventhStepUsage;
                    break;
                case 8:  usage					=p_objLineItemRate.CalculationDetail.EighthStepUsage;
                    break;
                case 9:  usage					=p_objLineItemRate.CalculationDetail.NinthStepUsage;
                    break;
                case 10: usage					=p_objLineItemRate.CalculationDetail.TenthStepUsage;
                    break;
            }
            return usage;
        }

        /// <summary>
        /// Retrieves the BillKey,LineItem and PrintText from the Oneoffcharge object
        /// </summary>
        private Result LoadData(out String p_billNo,out String p_printText,out String p_lineItem)
        {
            Result retStatus				=Result.Success;
            // Out parameters start at the default string so that every early exit leaves them in
            // the absent state that RenderOneoffChargeInformationSection checks for.
            p_billNo						=NullDefault.StringDefault;
            p_printText						=NullDefault.StringDefault;
            p_lineItem						=NullDefault.StringDefault;

            IOneoffCharge	myoneoffCharge  =CompList.GetByID(_ONEOFFCHARGE) as IOneoffCharge;
            if (myoneoffCharge != null)
            {
                // Loads by the key in state. A successful load that reports no data leaves all
                // three outputs at their defaults and saves no bill key.
                retStatus += LoadOneoffCharge(myoneoffCharge); 
                if (retStatus.IsSuccess)
                {
                    if (!retStatus.IsNoDataFound)
                    {
                        // The line item code comes from the charge's setup, independent of any
                        // account transaction.
                        p_lineItem			= myoneoffCharge.LineItemSetup.Code;

                        // Only the first account transaction is used; the break after one pass
                        // means later transactions never affect the bill number, print text or
                        // saved bill key. With no transactions, bill number and print text stay
                        // default and no bill key is saved.
                        foreach (IAccountTransaction acctTrans in myoneoffCharge.AccountTransactions)
                        {
                            // Only bill keys greater than 1 become a bill number; for other keys
                            // p_billNo stays default and the header shows Unbilled, though the key
                            // is still saved to state below. Example: bill key 57 yields the
                            // string 57 and a clickable link.
                            if (acctTrans.LineItem.Bill.BillKey >1)
                            {
                                p_billNo	=Converter.CastToString(acctTrans.LineItem.Bill.BillKey);
                            }
                            p_printText		= acctTrans.LineItem.PrintText;
                            SaveStateValue(_SVBillkey, acctTrans.LineItem.Bill.BillKey );
                            break;
                        }
                    }
                } // if retStatus is success
                else
                {
                    // A failed load adds FAILEDLoad and leaves all outputs at their defaults.
                    retStatus+=new Result (this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Warning, 
                        "Load Failed for One-off in LoadData().");
                }
            }// if component is not null
            else
            {
                retStatus+=new Result (this, ResultCodesApplet.NULLComplist, ResultSeverity.Warning, 
                    "NULL One-off in Complist in LoadData().");
            }
            return retStatus;
        }       
        
        /// <summary>
        /// The LoadOneoffCharges method of the object is called to initialize the feature object's list.
        /// It resolves the primary key to be used to Load the list for the OneOff feature.
        /// </summary>
        /// <returns>Result</returns>
        private Result LoadOneoffCharge(IOneoffCharge p_oneoffCharge)
        {
            Result retStatus				=Result.Success;
            // Reads the charge key from state; if none was saved, NullDefault.IntDefault becomes
            // the key and LoadByKey decides the outcome.
            int	key	            = GetIntSessionValue(GetStateValue(_SVOneoffChargeKey));

            // The key property must be set before LoadByKey, which loads by it.
            p_oneoffCharge.OneoffChargeKey	=key;
            retStatus						+=p_oneoffCharge.LoadByKey();

            return retStatus;
        }

        /// <summary>
        /// The Load method of the object is called to load the line item rates
        /// for the one-off charge key held in state.
        /// </summary>
        /// <returns>Result</returns>
        private Result LoadLineItemRates(ILineItemRateCollection lineItemRates)
        {
            Result retStatus				=Result.Success;
            // Uses the same state key as the charge, so the rates always belong to the charge
            // currently displayed.
            int	key				=GetIntSessionValue(GetStateValue(_SVOneoffChargeKey));

            // The collection is filtered through its OneoffCharge property, which takes the
            // charge's int key, before Load is called.
            lineItemRates.OneoffCharge		=key;
            retStatus						+=lineItemRates.Load();

            return retStatus;
        }
   
        /// <summary>
        /// OnClickReverse - Method fires when Reverse Link is clicked in Summary Tab
        /// </summary>        
        public Result OnClickReverse()
        {
            Result retStatus				=Result.Success;
            retStatus					    +=OpenMessageBox("Under construction...");
            return retStatus;
        }

        /// <summary>
        /// Method fires when Bill# Link is clicked. The applet BillInfoViewerApplet is called.
        /// </summary>
        public Result OnClickBillNo()
        {
            Result retStatus				=Result.Success;
            // This is the bill key saved by LoadData; it is null if LoadData never reached a
            // transaction or if state was cleared.
            object billKey					=GetStateValue(_SVBillkey);
            if (billKey != null)
            {
                // The raw state object is passed to the bill viewer applet without conversion.
                retStatus					+=CallChildApplet(_BILLINFOVIEWER_Applet, null, billKey);
            }// if component is not null
            else
            {
                retStatus+=new Result (this, ResultCodesApplet.NULLBillKey, ResultSeverity.Warning, 
                    "Null Bill Key  in OnClickBillNo().");
            }
            return retStatus;
        }

        /// <summary>
        /// Method fires when user clicks on Calculation tab
        /// </summary>
        private Result RenderCalculationTab()
        {
            Result retStatus				= Result.Success;

        
            IOneoffCharge	myoneoffCharge  = CompList.GetByID(_ONEOFFCHARGE) as IOneoffCharge;
            if (myoneoffCharge != null)
            {
                // The caption box is looked up by exact ID, whereas the amount value below is set
                // through a containing-name lookup.
                EditBox ebAmountCaption  =  FindControl("ebAmountCaption") as EditBox;
                if (ebAmountCaption != null)
                {
                    // Builds a caption describing how the amount was derived. Value-based gives "
                    // Rate Table Details", otherwise " ( Amount or Rate Table Details )";
                    // quantity-based then appends " x Quantity". Example: a setup that is not
                    // value-based but is quantity-based gives " ( Amount or Rate Table Details ) x
                    // Quantity".
                    string strLabel  ="";
                    if (myoneoffCharge.LineItemSetup.IsValueBased)
                    {
                        strLabel			+=" Rate Table Details";
                    }
                    else
                    {
                        strLabel			=" ( Amount or Rate Table Details )";
                    }
                    if (myoneoffCharge.LineItemSetup.IsQuantityBased)
                    {
                        strLabel			+=" x Quantity";
                    }
                    ebAmountCaption.Text			=strLabel;
                }
                else
                {
                    // A missing caption box is reported, but it does not stop the amount from
                    // being filled below.
                    retStatus += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Warning, 
                        "Editbox Control not found in RenderCalculationTab().");
                }
                // The amount's string form is written into the control whose name contains
                // ebAmount; the same box is then fetched again by exact ID to set its tooltip.
                String strAmount = Converter.CastToString(myoneoffCharge.Amount);
                retStatus +=SetControlValueContaining(_CALCULATION_AMOUNTEditbox, strAmount);


                EditBox ebAmount  = FindControl(_CALCULATION_AMOUNTEditbox) as EditBox;
                if (ebAmount != null)
                {
                    // The tooltip repeats the caption logic without the leading space and
                    // parentheses. Example: a setup that is both value-based and quantity-based
                    // gives "Rate Table Details x Quantity".
                    string strLabel  ="";
                    if (myoneoffCharge.LineItemSetup.IsValueBased)
                    {
                        strLabel			+="Rate Table Details";
                    }
                    else
                    {
                        strLabel			="Amount or Rate Table Details";
                    }
                    if (myoneoffCharge.LineItemSetup.IsQuantityBased)
                    {
                        strLabel			+=" x Quantity";
                    }
                    ebAmount.ToolTip =strLabel;
                }
                else
                {
                    retStatus += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Warning, 
                        "Editbox Control notfound  in RenderCalculationTab().");
                }
            }
            else
            {
                retStatus += new Result(this, ResultCodesApplet.NULLComplist, ResultSeverity.Warning, 
                    "NULL One-off component in Complist in RenderCalculationTab().");
            }
            return retStatus;
        }  

        /// <summary>
        /// Method fires when user clicks on RateTable tab
        /// </summary>
        private Result RenderRateTableTab(ILineItemRateCollection p_objLineItemRates)
        {
            Result retStatus				= Result.Success;

            IOneoffCharge	myoneoffCharge  = CompList.GetByID(_ONEOFFCHARGE) as IOneoffCharge;
            if (myoneoffCharge != null)
            {
                // count is the row index of each rate item inside the detail group area and the
                // suffix that keeps every generated control ID unique per item.
                int count=NullDefault.IntDefault;
                foreach (ILineItemRate itemRate in p_objLineItemRates)
                { 
                    // Once any item fails, later items still advance count but render nothing.
                    if (retStatus.IsSuccess)
                    {
                        string strCount					= Converter.CastToString(count);
                        // Only the first item fills the rate grid: its rate table setup's
                        // effective date, rate code and setup key become the single grid row, with
                        // the charge's Subtotal as the amount.
                        if (count == NullDefault.IntDefault)
                        {	
                            string strEffDate				=DateUtils.ToMonthDayDateString(itemRate.CalculationDetail.RateTableDetail.RateTableSetup.EffectiveDate);
                            string strRateCode				=itemRate.CalculationDetail.RateTableDetail.RateTableSetup.RateCode.RateCode;
                            int	rtSetUpKey				=itemRate.CalculationDetail.RateTableDetail.RateTableSetup.RateTableSetupKey;

                            retStatus += RenderRateTableInformationSection( strEffDate, strRateCode, rtSetUpKey , 
                                myoneoffCharge);
                        }
                        if (retStatus.IsSuccess)
                        {                         

                            GroupArea myGroupArea = FindControl(_RATETABLE_DETAILGroupArea) as GroupArea;
                            if (myGroupArea != null)
                            {
                                // A fresh DynamicGUI is created for each item and reset to its
                                // default parent, so SetParent calls made for the previous item do
                                // not carry over.
                                DynamicGUI guiCurrent = new DynamicGUI(myGroupArea);
                                guiCurrent.SetToDefaultParent();
                          
                                // Step-type rate details show only a fixed-charge panel. Every
                                // other rate type gets a 700-pixel outer area holding a left
                                // DETAIL panel and a right step table.
                                if(itemRate.CalculationDetail.RateTableDetail.RateType ==RateTableRateType.Step)
                                {
                                    retStatus += RenderRateTableSingleStepDetail( guiCurrent, myGroupArea,
                                        itemRate, strCount);
                                }
                                else
                                {
                                    GroupArea theOuterGroupArea =CreateGroupArea( 
                                        "gaRateTableDetailMain" + strCount, "",
                                        "", false, false, 700);
                                    // The outer area goes in column 0 at row count, so each item
                                    // occupies its own row of the detail group area.
                                    myGroupArea.PositionedControls.AddAtPosition( theOuterGroupArea, 0, count );
                                    // The charge's Value, as a string, is the unit count shown and
                                    // converted in the range detail.
                                    string strUnit = Converter.CastToString(myoneoffCharge.Value);
                                    retStatus += RenderRateTableRangeDetail( guiCurrent, theOuterGroupArea,
                                        itemRate, strUnit, myoneoffCharge.UnitOfMeasure,strCount);
                                    if (retStatus.IsSuccess)
                                    {
                                        guiCurrent.SetParent("gaRateTableDetailMain");
                                        // The step table renders only if the left panel succeeded,
                                        // and it sits in column 1 of the same outer area.
                                        retStatus += RenderRateTableRangeDetailStep(guiCurrent, theOuterGroupArea,
                                            strCount, itemRate);
                                    }

                                }
                            }
                            else
                            {
                                retStatus +=new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Warning,
                                    "NULL GroupArea in RenderRateTableTab().");
                            }
                    
                        }// if retStatus  is success
                    } // if retStatus is success
                    count++;
                } // foreach

                // Tracks calculation table keys already rendered, so a table shared by several
                // line item rates appears only once.
                IDictionary<long, bool> calcTableDictionary = new Dictionary<long, bool>();
            
                foreach (ILineItemRate itemRate in p_objLineItemRates)
                {   
                    // Null tables, a table key of 1, and keys already in the dictionary are
                    // skipped.
                    ICalculationTable	calcTable	=itemRate.CalculationDetail.CalculationTable;
                    // Calculation Table may not always exists, return null
                    if (calcTable != null && calcTable.CalculationTableKey != 1 &&
                        !calcTableDictionary.ContainsKey(calcTable.CalculationTableKey))
                    {
                        // Render the OuterGroupArea
                        GroupArea myGroupArea = FindControl(_RATETABLE_DETAILGroupArea) as GroupArea;
                        if (myGroupArea == null)
                        {
                            retStatus +=new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Warning,
                                "NULL GroupArea in RenderRateTableTab().");
                            // A missing group area stops this loop with a NOTFOUNDControl warning;
                            // panels already added stay in place.
                            break;
                        }

                        // Render the Control on the GroupArea
                        DynamicGUI guiCurrent = new DynamicGUI(myGroupArea);
                        guiCurrent.SetToDefaultParent();
                        // count continues from the first loop, so the final-calculation panels
                        // occupy rows below all line item rows; count++ passes the current value
                        // and then advances it. Example: three rate items use rows 0 to 2, so two
                        // distinct tables use rows 3 and 4.
                        retStatus += RenderTableCalculationDetail(myGroupArea, guiCurrent, calcTable, count++);

                        // The key is added only after rendering; Dictionary.Add would throw on a
                        // duplicate, and the ContainsKey test above prevents that.
                        calcTableDictionary.Add(
                            calcTable.CalculationTableKey, 
                            true);
                    }
                }
            }
            else
            {
                retStatus += new Result(this, ResultCodesApplet.NULLComplist, ResultSeverity.Warning, 
                    "NULL LineItemRateCollection component in Complist in RenderRateTableTab().");
            }
            return retStatus;
        }

        /// <summary>
        /// Dynamically generatets the rate table step-details.
        /// 
        /// If we have a table calculation, visually show the result of the calculation.
        /// </summary>
        private Result RenderTableCalculationDetail(
            GroupArea outerGroupArea, DynamicGUI dynamicGUI, ICalculationTable calcTable, int lineCount)
        {
            Result retStatus = Result.Success;
            
            // The title comes from the localized RateTableFinalCalculationTitle string, filled
            // with the table's rate code and its effective date in the system's short date format.
            string innerGroupAreaTitle = LoadLocalString(
                "RateTableFinalCalculationTitle", 
                calcTable.RateTable.RateCode.RateCode, 
                ServerApplication.SysConfig.FormatToShortDateString(calcTable.RateTable.EffectiveDate));
            // lineCount suffixes every ID so several final-calculation panels can coexist in one
            // group area.
            string innerGroupAreaId = "innerGroupArea" + lineCount;
            
            GroupArea innerGroupArea = CreateGroupArea(
                innerGroupAreaId, 
                innerGroupAreaTitle, 
                _ICONURL_RATETABLEDETAIL_GroupArea, 
                false, false, 250);
            // The inner area sits in column 0 at row lineCount of the outer area.
            outerGroupArea.PositionedControls.AddAtPosition(innerGroupArea, 0, lineCount);

            // Records whether any calculation row was added, so a fallback message can be shown
            // when none was.
            bool bCalculationPerformed = false;

            // Rows follow this order: a formula applied first, then proration, maximum, minimum,
            // and a formula applied last. FormulaLast is either true or false, so at most one of
            // the two formula blocks runs, which keeps their shared ttFormula and lblFormula IDs
            // unique.
            if (calcTable.FormulaUsed && !calcTable.FormulaLast)
            {
                dynamicGUI.SetParent(innerGroupAreaId);
                // Each row is a 500-pixel text template inside the inner area with one label slot.
                // SetParent points at the template before the label is added, and the next row
                // points back at the inner area.
                retStatus += dynamicGUI.AddTextTemplate("ttFormula" + lineCount, "{0}", 500, true);
                dynamicGUI.SetParent("ttFormula" + lineCount);
                // Shows the formula name, input and output, with input and output formatted to two
                // decimals; for example, an input of 12.5 shows as 12.50.
                retStatus += dynamicGUI.AddLabel(
                    "lblFormula" + lineCount, 
                    LoadLocalString(
                        "FormulaFinalCharge", 
                        new string[] {
                            calcTable.FormulaName,
                            calcTable.FormulaInput.ToString("0.00"),
                            calcTable.FormulaOutput.ToString("0.00")
                        }));

                bCalculationPerformed = true;
            }

            // The proration row passes usage days and cycle days as the two arguments of the
            // localized ProratedFinalCharge string.
            if (calcTable.Prorated)
            {
                dynamicGUI.SetParent(innerGroupAreaId);
                retStatus += dynamicGUI.AddTextTemplate("ttProrating" + lineCount, "{0}", 500, true);
                dynamicGUI.SetParent("ttProrating" + lineCount);
                retStatus += dynamicGUI.AddLabel(
                    "lblProrating" + lineCount, 
                    LoadLocalString(
                        "ProratedFinalCharge", 
                        new string[] {
                            calcTable.UsageDays.ToString(), calcTable.CycleDays.ToString()
                        }));

                bCalculationPerformed = true;
            }

            // The maximum row shows the capping charge with two decimals; the minimum row below
            // does the same for the floor charge.
            if (calcTable.MaximumUsed)
            {
                dynamicGUI.SetParent(innerGroupAreaId);
                retStatus += dynamicGUI.AddTextTemplate("ttMaximum" + lineCount, "{0}", 500, true);
                dynamicGUI.SetParent("ttMaximum" + lineCount);
                retStatus += dynamicGUI.AddLabel(
                    "lblMaximum" + lineCount, 
                    LoadLocalString(
                        "MaximumFinalCharge", 
                        new string[] {
                           calcTable.MaximumCharge.ToString("0.00")
                        }));

                bCalculationPerformed = true;
            }

            if (calcTable.MinimumUsed)
            {
                dynamicGUI.SetParent(innerGroupAreaId);
                retStatus += dynamicGUI.AddTextTemplate("ttMinimum" + lineCount, "{0}", 500, true);
                dynamicGUI.SetParent("ttMinimum" + lineCount);
                retStatus += dynamicGUI.AddLabel(
                    "lblMinimum" + lineCount, 
                    LoadLocalString(
                        "MinimumFinalCharge", 
                        new string[] {
                            calcTable.MinimumCharge.ToString("0.00")
                        }));
                
                bCalculationPerformed = true;
            }

            // The second formula position is used when the formula is applied after the other
            // adjustments, so the row order mirrors the calculation order.
            if (calcTable.FormulaUsed && calcTable.FormulaLast)
            {
                dynamicGUI.SetParent(innerGroupAreaId);
                retStatus += dynamicGUI.AddTextTemplate("ttFormula" + lineCount, "{0}", 500, true);
                dynamicGUI.SetParent("ttFormula" + lineCount);
                retStatus += dynamicGUI.AddLabel(
                    "lblFormula" + lineCount, 
                    LoadLocalString(
                        "FormulaFinalCharge", 
                        new string[] {
                            calcTable.FormulaName,
                            calcTable.FormulaInput.ToString("0.00"),
                            calcTable.FormulaOutput.ToString("0.00")
                        }));
                
                bCalculationPerformed = true;
            }

            // If no calculation performed, show this message
            if (!bCalculationPerformed)
            {
                // Reuses the ttFormula and lblFormula IDs; they cannot clash, because this branch
                // runs only when neither formula block ran.
                dynamicGUI.SetParent(innerGroupAreaId);
                retStatus += dynamicGUI.AddTextTemplate("ttFormula" + lineCount, "{0}", 500, true);
                dynamicGUI.SetParent("ttFormula" + lineCount);
                retStatus += dynamicGUI.AddLabel(
                    "lblFormula" + lineCount, 
                    LoadLocalString(
                        "NoTableProcessing"));

                bCalculationPerformed  = true;
            }

            return retStatus;
        }

        

        /// <summary>
        /// Renders RateTable region
        /// </summary>
        private Result RenderRateTableSingleStepDetail(DynamicGUI p_objDynamicGUI, GroupArea p_gaOuterGroupArea,
            ILineItemRate p_objLineItemRate, string p_strCount)
        {
            Result retStatus				= Result.Success;

            // Step-type details get a 250-pixel DETAIL panel holding one bold label with the line
            // item's FullAmount rounded to two decimals; for example, 12.3456 shows as 12.35.
            GroupArea theLeftSubGroupArea=CreateGroupArea( 
                "gaRateTableDetailLeft" + p_strCount, "DETAIL",
                _ICONURL_RATETABLEDETAIL_GroupArea, false, false, 250);
            // The panel is placed in column 0 at the item's row, with the row number parsed back
            // from p_strCount.
            p_gaOuterGroupArea.PositionedControls.AddAtPosition( theLeftSubGroupArea, 0, Converter.CastToInt( p_strCount) );
            p_objDynamicGUI.SetParent("gaRateTableDetailLeft" + p_strCount);
            retStatus += p_objDynamicGUI.AddTextTemplate("ttFixedChargeL" + p_strCount, "{0}", 300, true);
            p_objDynamicGUI.SetParent("ttFixedChargeL" + p_strCount);					
            retStatus += p_objDynamicGUI.AddLabel("lblFixedChargeL" + p_strCount, 
                "<B>&nbsp;&nbsp;Fixed Charge&nbsp;&nbsp;&nbsp;" + Converter.CastToString(Math.Round(p_objLineItemRate.CalculationDetail.FullAmount, 2)) + "</B>",
                "", true, DynamicGUI.ControlAlignment.Left, false, 200, NullDefault.StringDefault);												
            return retStatus;
        }

        /// <summary>
        /// Renders a row in the Grid to display for the Rate Table Set up information
        /// </summary>
        private Result RenderRateTableInformationSection(String p_strEffectiveDate,
            String p_strRateCode, int p_iRateTableSetupKey, IOneoffCharge p_objOneoffCharge)
        {
            Result retStatus				= Result.Success;

            // Builds a one-row table in CreateDataTable's column order, with the charge's Subtotal
            // in the decimal amount column.
            DataTable dt					= CreateDataTable();
            DataRowCollection drc			= dt.Rows;		
                drc.Add(new
                            object[] { p_strRateCode, p_strEffectiveDate,
                            p_objOneoffCharge.Subtotal,p_iRateTableSetupKey});
             // The grid is found by exact ID; if it is missing, nothing is added and a
             // NOTFOUNDControl warning results.
             Grid grdRateTable				=FindControl( _ONEOFFCHARGE_RateTabGrid) as Grid;
            if (grdRateTable != null)
            {
                grdRateTable.AddData(dt, false);
            }
            else
            {
                retStatus+=new Result (this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Warning, 
                    "Null Grid in RenderRateTableInformationSection().");
            }
            return retStatus;
        }

        /// <summary>
        /// Renders RateTable region
        /// </summary>
        private Result RenderRateTableRangeDetail(DynamicGUI p_objDynamicGUI, GroupArea p_gaOuterGroupArea,
            ILineItemRate p_objLineItemRate, String p_strUnit, string p_strUOM, string p_strCount)
        {
            Result retStatus				= Result.Success;

            // leftWidth sizes both the DETAIL panel and every text template row inside it.
            int leftWidth					= 200;
            GroupArea theLeftSubGroupArea	=CreateGroupArea( 
                "gaRateTableDetailLeft" + p_strCount, "DETAIL",
                _ICONURL_RATETABLEDETAIL_GroupArea, false, false, leftWidth);
            p_gaOuterGroupArea.PositionedControls.AddAtPosition( theLeftSubGroupArea, 0, Converter.CastToInt( p_strCount) );
            string groupAreaName			="gaRateTableDetailLeft" + p_strCount;
            p_objDynamicGUI.SetParent(groupAreaName);
            retStatus						+= p_objDynamicGUI.AddTextTemplate("ttUnitRate" + p_strCount, "{0}", leftWidth, true);
            p_objDynamicGUI.SetParent("ttUnitRate" + p_strCount);
            String tooltip					="";
            // The unit count comes from the charge's Value. When it is positive, the tooltip shows
            // the conversion into the rate's unit of measure; otherwise the tooltip just shows
            // zero in the rate's unit.
            double   unitOfMeasure			=Converter.CastToDouble(p_strUnit);
            if (unitOfMeasure >0)
            {
                // The factor is one unit of the charge's unit of measure converted into the rate's
                // unit of measure through the configured volume units. Example: value 100 with
                // factor 0.5 gives a tooltip of ( 100 UOM * 0.5 ) = 50 followed by the rate UOM;
                // the product is rounded to whole units.
                double conversionFactor =  UnitOfMeasure.Convert(1, 
               ServerApplication.UnitsOfMeasureConfig.GetVolumeUnit(p_strUOM),
               ServerApplication.UnitsOfMeasureConfig.GetVolumeUnit(p_objLineItemRate.CalculationDetail.UnitOfMeasure));

                tooltip							="( " + p_strUnit + " " + p_strUOM + " * " + Converter.CastToString(conversionFactor) +
                    " ) = " + Converter.CastToString(Math.Round(unitOfMeasure * conversionFactor,0)) +
                    " " + p_objLineItemRate.CalculationDetail.UnitOfMeasure + " )";
            }
            else
            {
                tooltip							="( 0 " + p_objLineItemRate.CalculationDetail.UnitOfMeasure + " )";
            }

            // Unit count and unit of measure are HTML-encoded because CreateLabel renders its text
            // as inner HTML.
            Label lblUnitRate				= CreateLabel("lblUnitRate" + p_strCount, 
                "&nbsp;&nbsp;Units&nbsp;" + HttpUtility.HtmlEncode(p_strUnit) + "&nbsp;" + HttpUtility.HtmlEncode(p_strUOM), 
                "", NullDefault.IntDefault, tooltip);
            p_objDynamicGUI.AddLabel(lblUnitRate, DynamicGUI.ControlAlignment.Left, false);												
            // Each optional row appears only when its value differs from the matching NullDefault;
            // RatePerUnit is compared with the int default.
            if (p_objLineItemRate.CalculationDetail.RatePerUnit != NullDefault.IntDefault)
            {
                p_objDynamicGUI.SetParent(groupAreaName);
                retStatus						+= p_objDynamicGUI.AddTextTemplate("ttRatePerUnit" + p_strCount, "{0}", leftWidth, true);
                p_objDynamicGUI.SetParent("ttRatePerUnit" + p_strCount);
                Label lblRatePerUnit			= CreateLabel("lblRatePerUnit" + p_strCount, 
                    "&nbsp;&nbsp;Rate Per Unit " + Converter.CastToString(p_objLineItemRate.CalculationDetail.RatePerUnit), 
                    "", NullDefault.IntDefault, NullDefault.StringDefault);
                p_objDynamicGUI.AddLabel(lblRatePerUnit, DynamicGUI.ControlAlignment.Left, false);												
            }
            // Minimum charge, maximum charge, usage days and standard cycle days rows all follow
            // the same pattern: reset the parent to the panel, add a template, point at it, then
            // add the label.
            if (p_objLineItemRate.CalculationDetail.MinimumCharge != NullDefault.DecimalDefault)
            {
                p_objDynamicGUI.SetParent(groupAreaName);
                retStatus						+= p_objDynamicGUI.AddTextTemplate("ttMinimumCharge" + p_strCount, "{0}", leftWidth, true);
                p_objDynamicGUI.SetParent("ttMinimumCharge" + p_strCount);
                Label lblMinimumCharge			= CreateLabel("lblMinimumCharge" + p_strCount, 
                    "&nbsp;&nbsp;Minimum Charge " + Converter.CastToString(p_objLineItemRate.CalculationDetail.MinimumCharge), 
                    "", NullDefault.IntDefault, NullDefault.StringDefault);
                p_objDynamicGUI.AddLabel(lblMinimumCharge, DynamicGUI.ControlAlignment.Left, false);												
            }
            if (p_objLineItemRate.CalculationDetail.MaximumCharge != NullDefault.DecimalDefault)
            {
                p_objDynamicGUI.SetParent(groupAreaName);
                retStatus						+= p_objDynamicGUI.AddTextTemplate("ttMaximumCharge" + p_strCount, "{0}", leftWidth, true);
                p_objDynamicGUI.SetParent("ttMaximumCharge" + p_strCount);
                Label lblMaximumCharge			= CreateLabel("lblMaximumCharge" + p_strCount, 
                    "&nbsp;&nbsp;Maximum Charge " + Converter.CastToString(p_objLineItemRate.CalculationDetail.MaximumCharge), 
                    "", NullDefault.IntDefault, NullDefault.StringDefault);
                p_objDynamicGUI.AddLabel(lblMaximumCharge, DynamicGUI.ControlAlignment.Left, false);												
            }
            if (p_objLineItemRate.CalculationDetail.NumberUsageDays != NullDefault.IntDefault)
            {
                p_objDynamicGUI.SetParent(groupAreaName);
                retStatus						+= p_objDynamicGUI.AddTextTemplate("ttUsagesDay" + p_strCount, "{0}", leftWidth, true);
                p_objDynamicGUI.SetParent("ttUsagesDay" + p_strCount);
                Label lblUsagesDay				= CreateLabel("lblUsagesDay" + p_strCount, 
                    "&nbsp;&nbsp;Usage Days " + Converter.CastToString(p_objLineItemRate.CalculationDetail.NumberUsageDays), 
                    "", NullDefault.IntDefault, NullDefault.StringDefault);
                p_objDynamicGUI.AddLabel(lblUsagesDay, DynamicGUI.ControlAlignment.Left, false);												
            }
            if (p_objLineItemRate.CalculationDetail.StandardCycleDays != NullDefault.IntDefault)
            {
                p_objDynamicGUI.SetParent(groupAreaName);
                retStatus						+= p_objDynamicGUI.AddTextTemplate("ttStandardCycle" + p_strCount, "{0}", leftWidth, true);
                p_objDynamicGUI.SetParent("ttStandardCycle" + p_strCount);
                Label lblStandardCycle			= CreateLabel("lblStandardCycle" + p_strCount, 
                    "&nbsp;&nbsp;Standard Cycle Days " + Converter.CastToString(p_objLineItemRate.CalculationDetail.StandardCycleDays), 
                    "", NullDefault.IntDefault, NullDefault.StringDefault);
                p_objDynamicGUI.AddLabel(lblStandardCycle, DynamicGUI.ControlAlignment.Left, false);												
            }
            return retStatus;
        }
   
        
        /// <summary>
        /// Renders the control RateTable column headers
        /// </summary>
        private Result RenderRateTableRangeDetailStep(DynamicGUI p_objDynamicGUI, GroupArea p_gaOuterGroupArea,
            string p_strCount,ILineItemRate p_objLineItemRate)
        {
            Result retStatus				= Result.Success;

            // The right panel is 500 pixels wide and sits in column 1 of the outer area, beside
            // the DETAIL panel. Inside it, columns 0 to 3 hold quantity, billed usage, rate and
            // calculated charge; row 0 holds headers, rows 1 to N hold steps, and the totals
            // follow the last step.
            GroupArea theRightSubGroupArea=CreateGroupArea( 
                "gaRateTableDetailRight" + p_strCount, "",
                "", false, false, 500);
            p_gaOuterGroupArea.PositionedControls.AddAtPosition( theRightSubGroupArea, 1, Converter.CastToInt( p_strCount) );
            p_objDynamicGUI.SetParent("gaRateTableDetailRight" + p_strCount);


            // Column names
            string quantityHeaderText		        ="&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
            // Header labels rely on runs of non-breaking spaces in inner HTML to line up over
            // their edit boxes, so changing column widths means retuning these runs.
            Label lblquantity				=CreateLabel("lblQuantity" + p_strCount, quantityHeaderText + "<B>Quantity</B>", "", 140, NullDefault.StringDefault);
            theRightSubGroupArea.PositionedControls.AddAtPosition( lblquantity, 0, 0 );
            String spaceText			            ="&nbsp;&nbsp;&nbsp;&nbsp;";
            // The Billed Usage header shows the rate's unit of measure on a second line.
            string billedUsageHeaderText	        =spaceText + "<B>&nbsp;&nbsp;Billed Usage<br>" + 
                spaceText + "&nbsp;(" + p_objLineItemRate.CalculationDetail.UnitOfMeasure + ")</B>";		
            Label lblBilledUsage			= CreateLabel("lblBilled" + p_strCount, billedUsageHeaderText, "", 90, NullDefault.StringDefault);
            theRightSubGroupArea.PositionedControls.AddAtPosition( lblBilledUsage, 1, 0 );
            String spaceText1				="&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
            Label lblrate					= CreateLabel("lblRate" + p_strCount, spaceText1 + "<B>Rate</B>", "", 90, NullDefault.StringDefault);
            theRightSubGroupArea.PositionedControls.AddAtPosition( lblrate, 2, 0 );
            spaceText						="&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
            Label lblCharge					= CreateLabel("lblCalculated" + p_strCount, spaceText + "<B>&nbsp;Calculated <br>" +
                spaceText + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;Charge</B>", "", 90, NullDefault.StringDefault);
            theRightSubGroupArea.PositionedControls.AddAtPosition( lblCharge, 3, 0 );

            // Number of Steps
            int noOfSteps					=p_objLineItemRate.CalculationDetail.RateTableDetail.NumberOfSteps;

            //RateTableDetail
            IRateTableDetail rateTableDetail =ServerApplication.NewComponent(_RATETABLEDETAIL_Moniker, this.CurrentUser) as IRateTableDetail;
            // A fresh detail component is created and loaded by key for each rendered item,
            // because step quantities and rates are read from it, while usage and charge come from
            // the line item's CalculationDetail.
            if (rateTableDetail != null)
            {
                rateTableDetail.RateTableDetailKey  =p_objLineItemRate.CalculationDetail.RateTableDetail.RateTableDetailKey;
                retStatus += rateTableDetail.LoadByKey();
                if (retStatus.IsSuccess)
                {
                    // Running sum of the per-step charges as displayed, used for the Total Charges
                    // box.
                    decimal sumCharge = NullDefault.IntDefault;
                    int stepNum = NullDefault.IntDefault;
                    // Iterates NumberOfSteps from the line item's rate table detail, not from the
                    // freshly loaded component. With zero steps, no step rows are added and the
                    // total row is placed at row NullDefault.IntDefault.
                    for (int i=0 ; i<noOfSteps; i++)
                    {
                        // Step numbers are 1-based, matching the GetStep helpers, and also serve
                        // as the grid row, leaving row 0 for headers; the loop index i is used
                        // only in ID suffixes. Example: i of 0 gives step 1 in row 1, with IDs
                        // ending in p_strCount followed by 0.
                        stepNum				=i+1;

                        String strI					=Converter.CastToString(i);
                        String strStepNum			=Converter.CastToString(stepNum);
                        String strStepQty			=Converter.CastToString(GetStepQuantity(stepNum, rateTableDetail));
                        EditBox ebquantity			= CreateEditBox("ebquantity" + p_strCount + strI, false, 50, "Step " + strStepNum, 140, 
                            strStepQty, "", EditBox.TextFormats.FixedPoint, 2);
                        theRightSubGroupArea.PositionedControls.AddAtPosition( ebquantity, 0, stepNum );

                        String strUsageQty			=Converter.CastToString(GetStepUsage(stepNum, p_objLineItemRate));
                        EditBox ebUsageQty			= CreateEditBox("ebBilledUsag" + p_strCount + strI, false, 0, "", 90, 
                            strUsageQty, "", EditBox.TextFormats.FixedPoint, 2);
                        theRightSubGroupArea.PositionedControls.AddAtPosition( ebUsageQty, 1, stepNum );

                        String strRate				=Converter.CastToString(GetStepRate(stepNum, rateTableDetail));
                        EditBox ebrate				= CreateEditBox("ebRate" + p_strCount + strI, false, 0, "", 90, 
                            strRate, "", EditBox.TextFormats.FloatingPoint, 4);
                        theRightSubGroupArea.PositionedControls.AddAtPosition( ebrate, 2, stepNum );

                        decimal stepCharge			=GetStepCharge(stepNum, p_objLineItemRate);
                        EditBox ebCalculatedCharge	= CreateEditBox("ebCalculatedCharge" + p_strCount + strI, false, 0, "", 90, 
                            Converter.CastToString(stepCharge), "", EditBox.TextFormats.FloatingPoint, 2);
                        theRightSubGroupArea.PositionedControls.AddAtPosition( ebCalculatedCharge, 3, stepNum );

                        // The tooltip shows usage times rate equals charge, using the displayed
                        // strings and the charge rounded to two places. Example: usage 10, rate
                        // 0.5 and charge 5 give Calculated Charge ( 10 x 0.5 = 5 ). It is set on
                        // the quantity box's LabelTip.
                        string strLabel				= "Calculated Charge ( " + strUsageQty + " x " + strRate + 
                            " = " + Converter.CastToString(Math.Round(stepCharge,2)) + " )";
                        ebquantity.LabelTip			= strLabel;								
                        sumCharge					+=stepCharge;
                        // Advances stepNum past the current row. The next pass reassigns it from
                        // i, so after the loop it equals N+1 and the total row lands just below
                        // the last step. Example: three steps fill rows 1 to 3, and the totals go
                        // in row 4.
                        stepNum++;
                    }  
                    Label lblTotCharge				= CreateLabel("lblTotCharge" + p_strCount, "<b>Total Charges</b>", "", 90, NullDefault.StringDefault);
                    theRightSubGroupArea.PositionedControls.AddAtPosition( lblTotCharge, 2, stepNum );

                    EditBox ebTotalCharge		= CreateEditBox("ebTotalCharge" + p_strCount, false, 0, "", 90, 
                        Converter.CastToString(sumCharge), "", EditBox.TextFormats.FloatingPoint, 2);
                    ebTotalCharge.Height		= Unit.Pixel(5);
                    theRightSubGroupArea.PositionedControls.AddAtPosition( ebTotalCharge, 3, stepNum );
                }// if retStatus is success
                else
                {
                    // A failed detail load adds FAILEDLoad and leaves only the headers in the
                    // right panel.
                    retStatus += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Warning, 
                        "Failed Load for RateTableDetail component in RenderRateTableRangeDetailStep().");
                }       
            }// if component is not null
            else
            {
                retStatus += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Warning, 
                    "NULL RateTableDetail component in Complist in RenderRateTableRangeDetailStep().");
            }
            return retStatus;
        }

        /// <summary>
        /// Renders the information data in the OneOffChargeInformationUserControl based on the  
        /// current application status.
        /// </summary>
        private Result RenderOneoffChargeInformationSection(String p_strBillNo,String p_strLineItem,
            String p_strPrintText)
        {
            Result retStatus				= Result.Success; 

            // Loads the common information user control first; the gaOneoffChargeInformation area
            // it contains must exist before rows are added to it.
            retStatus						+= SwapView(_ONEOFFCHARGE_COMMONUccControl, 
                                                    this.PagePath + "/" + _ONEOFFCHARGE_CommonInformationPage);

            if(retStatus.IsSuccess)
            {                
                GroupArea myGroupArea = FindControl(_ONEOFFCHARGE_INFORMATIONGroupArea) as GroupArea;
                if (myGroupArea != null)
                {
                    // For positioning the Tab control
                    int tabDelta	=0;
                    DynamicGUI dynamicGUI    = new DynamicGUI(myGroupArea);
                    dynamicGUI.SetToDefaultParent();
                    // The bill row is a two-slot template: a fixed bold Bill # label, then either
                    // the clickable number or Unbilled.
                    retStatus		+=dynamicGUI.AddTextTemplate("ttbillNo", "{0}{1}", 500, true);
                    dynamicGUI.SetParent("ttbillNo");
                    retStatus		+=dynamicGUI.AddLabel( "lblBillNo", "<B>&nbsp;&nbsp;Bill</B>&nbsp;#&nbsp;", "", 
                        true, DynamicGUI.ControlAlignment.Left, false, 36, NullDefault.StringDefault);

                    if (p_strBillNo !=NullDefault.StringDefault)
                    {
                        // OnClickBillNo is wired to this label, so the bill number acts as the
                        // link that opens the bill viewer.
                        retStatus	+=dynamicGUI.AddLabel( "lblBillNoValue",
                            p_strBillNo, "OnClickBillNo", 
                            true, DynamicGUI.ControlAlignment.Left, false, 200, "");
                        dynamicGUI.SetToDefaultParent();
                        // tabDelta counts header rows; the bill row always adds one, whether it
                        // shows a number or Unbilled.
                        tabDelta++;
                    }
                    else
                    {
                        retStatus	+=dynamicGUI.AddLabel( "lblBillNoValue", "Unbilled", "", 
                            true, DynamicGUI.ControlAlignment.Left, false, 200, "");
                        dynamicGUI.SetToDefaultParent();
                        tabDelta++;
                    }

                    // The line item and print text rows appear only when LoadData filled them, and
                    // their values are HTML-encoded because the labels render as HTML.
                    if (p_strLineItem !=NullDefault.StringDefault)
                    {                        
                        retStatus	+=dynamicGUI.AddTextTemplate("ttOneoffCharge", "{0}", 500, true);
                        dynamicGUI.SetParent("ttOneoffCharge");
                        retStatus	+=dynamicGUI.AddLabel( "lblOneoffCharge",
                            "<B>&nbsp;&nbsp;One-off:</B>&nbsp;" +  HttpUtility.HtmlEncode(p_strLineItem), "", 
                            true, DynamicGUI.ControlAlignment.Left, false, 450, NullDefault.StringDefault);
                        dynamicGUI.SetToDefaultParent();
                        tabDelta++;
                    }

                    if (p_strPrintText !=NullDefault.StringDefault)
                    {                        
                        retStatus	+=dynamicGUI.AddTextTemplate("ttPrintText", "{0}", 500, true);
                        dynamicGUI.SetParent("ttPrintText");
                        retStatus	+=dynamicGUI.AddLabel( "lblPrintText",
                            "<B>&nbsp;&nbsp;Print Text:</B>&nbsp;" +  HttpUtility.HtmlEncode(p_strPrintText), "", 
                            true, DynamicGUI.ControlAlignment.Left, false, 450, NullDefault.StringDefault);
                        dynamicGUI.SetToDefaultParent();
                        tabDelta++;
                    }

                        
                    // The tab control is loaded after the header rows, so its position can be
                    // adjusted by how many rows were drawn.
                    retStatus					+= SwapView(_TABCONTROLUccControl, 
                                                    this.PagePath + "/" + _ONEOFFCHARGE_TabControlPage);
                    if (retStatus.IsSuccess)
                    {
                        // To Position the Tab control
                        TabPane tabPane			= FindControl(_ONEOFFCHARGE_TabControl) as TabPane;
                        if (tabPane != null)
                        {
                            // The vertical offset is 20 pixels per row relative to two rows: three
                            // rows give 20, two give 0, and the bill row alone gives -20. The
                            // number is set as a bare TOP style value.
                            string strDelta = Converter.CastToString((tabDelta -2) * 20);
                            tabPane.Style.Add("TOP",strDelta);
                        }
                    }	
                } // if GroupArea is not null
                else
                {
                    retStatus +=new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Warning,
                        "Null GroupArea in RenderOneoffChargeInformationSection().");
                }
            } // if retStatus IsSuccess
            return retStatus;
        }

        /// <summary>
        /// Method fires when user clicks on Summary tab
        /// </summary>
        private Result RenderSummaryTab()
        {
            Result retStatus				= Result.Success;
            DynamicGUI dynamicGUI;
        
            IOneoffCharge	myoneoffCharge  = CompList.GetByID(_ONEOFFCHARGE) as IOneoffCharge;
            if (myoneoffCharge != null)
            {
                GroupArea gaStatus=FindControl(_SUMMARY_STATUSGroupArea) as GroupArea;
                if (gaStatus != null)
                {
                    // Each section gets its own DynamicGUI bound to its group area, with the
                    // parent set to that area's ID.
                    dynamicGUI    = new DynamicGUI(gaStatus);
                    dynamicGUI.SetParent(_SUMMARY_STATUSGroupArea);
                    retStatus += RenderSummaryStatusSection(myoneoffCharge, dynamicGUI);
                }
                else
                {
                    retStatus +=new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Warning,
                        "Null gaSummaryStatus GroupArea in RenderSummaryTab().");
                }
                // The payment section is skipped if the status section failed or its area was
                // missing.
                if (retStatus.IsSuccess)
                {                    
                    GroupArea gaSummaryPayment =FindControl(_SUMMARY_PAYMENTGroupArea) as GroupArea;
                    if (gaSummaryPayment != null)
                    {
                        dynamicGUI    = new DynamicGUI(gaSummaryPayment);
                        dynamicGUI.SetParent(_SUMMARY_PAYMENTGroupArea);
                        retStatus += RenderSummaryPaymentSection(myoneoffCharge, dynamicGUI);  
                    }
                    else
                    {
                        retStatus +=new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Warning,
                            "Null gaPaymentInformation GroupArea in RenderSummaryTab().");
                    }
                    
                } //if retStatus is success
            }// if component is not null
            else
            {
                retStatus += new Result(this, ResultCodesApplet.NULLComplist, ResultSeverity.Warning, 
                    "Null One-off Component in Complist in  RenderSummaryTab().");
            }
               
            return retStatus;
        }
    
        /// <summary>
        /// Populate Status section in Summary Tab for different Status
        /// </summary>
        private Result RenderSummaryStatusSection(IOneoffCharge p_objOneoffCharge, DynamicGUI p_objDynamicGUI)
        {
            Result retStatus				= Result.Success;

            String status					= NullDefault.StringDefault;
            String isReverse				= NullDefault.StringDefault;
            String reverseBy				= NullDefault.StringDefault;
            String reverseApproval			= NullDefault.StringDefault;

            // The status text is Fully paid or Unpaid, depending on IsFullyPaid.
            if (p_objOneoffCharge.IsFullyPaid)
            {
                status						="Fully paid";
            }
            else
            {
                status						="Unpaid";
            }
            if (status != NullDefault.StringDefault)
            {				
                retStatus					+= p_objDynamicGUI.AddTextTemplate("ttStatus", "{0}", 600, true);
                p_objDynamicGUI.SetParent("ttStatus");
                retStatus					+= p_objDynamicGUI.AddLabel("lblStatus", 
                    "&nbsp;&nbsp;" + status, "", true, DynamicGUI.ControlAlignment.Left, 
                    false, 250, NullDefault.StringDefault);
                // The parent returns to the status area after each row, so the next template is
                // added to the area rather than nested in the previous template.
                p_objDynamicGUI.SetParent(_SUMMARY_STATUSGroupArea);
            }
            // The principal charge shows Amount in the .NET C currency format of the current
            // culture.
            retStatus						+= p_objDynamicGUI.AddTextTemplate("ttPrincipal", "{0}", 600, true);
            p_objDynamicGUI.SetParent("ttPrincipal");
            retStatus						+=p_objDynamicGUI.AddLabel("lblPrincipal", "&nbsp;&nbsp;Principal Charges " +
                p_objOneoffCharge.Amount.ToString("C"), NullDefault.StringDefault, 
                true, DynamicGUI.ControlAlignment.Left, false, 250, NullDefault.StringDefault);
            p_objDynamicGUI.SetParent(_SUMMARY_STATUSGroupArea);

            if (isReverse != NullDefault.StringDefault)
            {					
                retStatus					+= p_objDynamicGUI.AddTextTemplate("ttIsReversed", "{0}", 600, true);
                p_objDynamicGUI.SetParent("ttIsReversed");
                retStatus					+=p_objDynamicGUI.AddLabel("lblIsReversed", 
                    "&nbsp;&nbsp;" + isReverse , "", true, DynamicGUI.ControlAlignment.Left, false, 250, 
                    NullDefault.StringDefault);
                p_objDynamicGUI.SetParent(_SUMMARY_STATUSGroupArea);
            }
            if (reverseBy != NullDefault.StringDefault)
            {
                retStatus					+= p_objDynamicGUI.AddTextTemplate("ttReversedBy", "{0}", 600, true);
                p_objDynamicGUI.SetParent("ttReversedBy");
                retStatus					+=p_objDynamicGUI.AddLabel("lblReversedBy", "&nbsp;&nbsp;Reversed By " + reverseBy, "", 
                    true, DynamicGUI.ControlAlignment.Left, 
                    false, 400, NullDefault.StringDefault);
                p_objDynamicGUI.SetParent(_SUMMARY_STATUSGroupArea);
            }
            if (reverseApproval != NullDefault.StringDefault)
            {
                retStatus					+= p_objDynamicGUI.AddTextTemplate("ttReverseApproval", "{0}", 600, true);
                p_objDynamicGUI.SetParent("ttReverseApproval");
                retStatus					+= p_objDynamicGUI.AddLabel("lblReverseApproval", "&nbsp;&nbsp;Reverse Approval by " + reverseApproval, "",
                    true, DynamicGUI.ControlAlignment.Left, false, 400, 
                    NullDefault.StringDefault);			            
            }
            return retStatus;
        }

        /// <summary>
        /// Populate Paymet section in Summary Tab
        /// </summary>
        private Result RenderSummaryPaymentSection(IOneoffCharge p_objOneoffCharge, DynamicGUI p_objDynamicGUI)
        {
            Result retStatus				= Result.Success;

            // The area is looked up again by ID; if it is missing, no rows are rendered and
            // NOTFOUNDControl is added.
            GroupArea gaSummaryPayment		= FindControl(_SUMMARY_PAYMENTGroupArea) as GroupArea;
            if (gaSummaryPayment != null)
            {	
                p_objDynamicGUI.SetParent(_SUMMARY_PAYMENTGroupArea);
                // Rows follow the setup type: quantity-based charges show subtotal and quantity,
                // and value-based ones show value and unit of measure. A setup that is both shows
                // all four rows, in the order subtotal, value, unit of measure, quantity.
                if (p_objOneoffCharge.LineItemSetup.IsQuantityBased )
                {
                    // Each numeric row is skipped when its value equals NullDefault.IntDefault.
                    if (p_objOneoffCharge.Subtotal != NullDefault.IntDefault)
                    {
                        retStatus					+= p_objDynamicGUI.AddTextTemplate("ttSubTotal", "{0}", 400, true);
                        p_objDynamicGUI.SetParent("ttSubTotal");
                        // Subtotal and value are rounded to two decimals before display.
                        retStatus					+=p_objDynamicGUI.AddLabel("lblSubTotal", 
                            "&nbsp;&nbsp;Subtotal " + Converter.CastToString(Math.Round(p_objOneoffCharge.Subtotal,2)), "", 
                            true, DynamicGUI.ControlAlignment.Left, false, 200, NullDefault.StringDefault);										
                        p_objDynamicGUI.SetParent(_SUMMARY_PAYMENTGroupArea);
                    }
                }

                if (p_objOneoffCharge.LineItemSetup.IsValueBased )
                {
                    if (p_objOneoffCharge.Value != NullDefault.IntDefault)
                    {
                        retStatus					+= p_objDynamicGUI.AddTextTemplate("ttUnit", "{0}", 400, true);
                        p_objDynamicGUI.SetParent("ttUnit");
                        retStatus					+=p_objDynamicGUI.AddLabel("lblUnit", 
                            "&nbsp;&nbsp;Value " + Converter.CastToString(Math.Round(p_objOneoffCharge.Value,2)), "", 
                            true, DynamicGUI.ControlAlignment.Left, false, 200, NullDefault.StringDefault);										
                        p_objDynamicGUI.SetParent(_SUMMARY_PAYMENTGroupArea);
                    }

                    // The unit of measure row is shown only when the text differs from the default
                    // string, and the text is HTML-encoded.
                    if (p_objOneoffCharge.UnitOfMeasure != NullDefault.StringDefault)
                    {
                        retStatus					+= p_objDynamicGUI.AddTextTemplate("ttUOM", "{0}", 400, true);
                        p_objDynamicGUI.SetParent("ttUOM");
                        retStatus					+=p_objDynamicGUI.AddLabel("lblUOM", 
                            "&nbsp;&nbsp;UOM " + HttpUtility.HtmlEncode(p_objOneoffCharge.UnitOfMeasure), "", 
                            true, DynamicGUI.ControlAlignment.Left, false, 200, NullDefault.StringDefault);										
                        p_objDynamicGUI.SetParent(_SUMMARY_PAYMENTGroupArea);
                    }
                }

                if (p_objOneoffCharge.LineItemSetup.IsQuantityBased )
                {
                    if (p_objOneoffCharge.Quantity != NullDefault.IntDefault)
                    {
                        retStatus					+= p_objDynamicGUI.AddTextTemplate("ttQuantity", "{0}", 400, true);
                        p_objDynamicGUI.SetParent("ttQuantity");
                        retStatus					+=p_objDynamicGUI.AddLabel("lblQuantity", 
                            "&nbsp;&nbsp;Quantity " + Converter.CastToString(p_objOneoffCharge.Quantity), "", 
                            true, DynamicGUI.ControlAlignment.Left, false, 200, NullDefault.StringDefault);										
                        p_objDynamicGUI.SetParent(_SUMMARY_PAYMENTGroupArea);
                    }
                }

                // The charged-by name comes from the charging user's contact identity and is
                // HTML-encoded before display.
                if (p_objOneoffCharge.ChargedBy.Contact.Identity.FullName	!= NullDefault.StringDefault)
                {
			
                    retStatus					+= p_objDynamicGUI.AddTextTemplate("ttChargedBy", "{0}", 400, true);
                    p_objDynamicGUI.SetParent("ttChargedBy");
                    retStatus					+=p_objDynamicGUI.AddLabel("lblChargedBy", 
                        "&nbsp;&nbsp;Charged By " + HttpUtility.HtmlEncode(p_objOneoffCharge.ChargedBy.Contact.Identity.FullName), "", 
                        true, DynamicGUI.ControlAlignment.Left, false, 350, NullDefault.StringDefault);										
                    p_objDynamicGUI.SetParent(_SUMMARY_PAYMENTGroupArea);
                }
                if (p_objOneoffCharge.ChargedDateTime != NullDefault.DateTimeDefault)
                {
                    // The charge date uses the current culture's short date pattern and appears
                    // only when it differs from NullDefault.DateTimeDefault.
                    string strDate		= p_objOneoffCharge.ChargedDateTime.ToShortDateString();
                    retStatus					+= p_objDynamicGUI.AddTextTemplate("ttChargedDate", "{0}", 400, true);
                    p_objDynamicGUI.SetParent("ttChargedDate");
                    retStatus					+=p_objDynamicGUI.AddLabel("lblChargedDate", 
                        "&nbsp;&nbsp;Charge Date " + strDate, "", 
                        true, DynamicGUI.ControlAlignment.Left, false, 350, NullDefault.StringDefault);										
                    p_objDynamicGUI.SetParent(_SUMMARY_PAYMENTGroupArea);
                }


                // Comments
                if (p_objOneoffCharge.Comments.Text != NullDefault.StringDefault)
                {	
                    retStatus					+= p_objDynamicGUI.AddTextTemplate("ttComment", "{0}", 500, true);
                    p_objDynamicGUI.SetParent("ttComment");
                    retStatus					+=p_objDynamicGUI.AddLabel("lblComment", "&nbsp;&nbsp;Comments", "", 
                        true, DynamicGUI.ControlAlignment.Left, false, 200, NullDefault.StringDefault);										
                    p_objDynamicGUI.SetParent(_SUMMARY_PAYMENTGroupArea);
                    // The comment is encoded first; the label is then switched to inner HTML, so
                    // the leading non-breaking spaces render as spaces while the comment's own
                    // markup characters stay literal.
                    string strCommentText	=HttpUtility.HtmlEncode(p_objOneoffCharge.Comments.Text);
                    retStatus					+= p_objDynamicGUI.AddTextTemplateAndLabel("ttCommentText", "lblCommentText", 
                        "&nbsp;&nbsp;" + strCommentText, 500, DynamicGUI.ControlIndentation.Left);
                    // The label created by AddTextTemplateAndLabel is found again by its fixed ID,
                    // lblCommentText.
                    Label lbl					=FindControl("lblCommentText") as Label;
                    lbl.SetInnerHtml			=true;						
                }	

            }// if group Area is not null
            else
            {
                retStatus +=new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Warning, 
                    "NULL GroupArea in RenderSummaryPaymentSection().");
            }
            return retStatus;
        }

        #endregion
   
    }
    #endregion
}
