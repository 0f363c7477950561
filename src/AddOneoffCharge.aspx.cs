/*
 * Page class that declares its edit boxes, group areas, navigation bar and user-control containers
 * but holds no logic of its own. The constructor only chains to the base page, and OnInit hooks an
 * empty Page_Load to Load, so any behaviour comes from the base page and the controls.
 */
using System;

using Welririx.UI.Web;
using Welririx.Datasource;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
    public class AddOneoffCharge : Welririx.UI.Web.Controls.Page
    {
        protected Welririx.UI.Web.Controls.EditBox ebOneoffCharge;
        protected Welririx.UI.Web.Controls.EditBox ebChargeBy;
        protected Welririx.UI.Web.Controls.EditBox ebChargeDate;
        protected Welririx.UI.Web.Controls.GroupArea gaOneoffCharge;
        protected Welririx.UI.Web.Controls.TextTemplate ttCommentsLink;
        protected Welririx.UI.Web.Controls.UserControlContainer uccComments;
        protected Welririx.UI.Web.Controls.UserControlContainer uccCalculate;
        protected Welririx.UI.Web.Controls.GroupArea gaCalculation;
        protected Welririx.UI.Web.Controls.NavigationBar nbAddOneoffChargeCalculation;
        protected Welririx.UI.Web.Controls.GroupArea gaComments;

        #region "Event Handlers"
        /// <summary>
        /// Empty, so loading the page runs nothing here, though the handler stays subscribed to
        /// Load.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e){}
        #endregion

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // Called after InitializeComponent, so the Load handler is attached before base
            // initialization runs.
            base.OnInit(e);
        }
		
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        #region constructor statement
        /// <summary>
        /// Takes no arguments and only calls the base page constructor.
        /// </summary>
        public AddOneoffCharge():base(){}
        #endregion
    }
}
