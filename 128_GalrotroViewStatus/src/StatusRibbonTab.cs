namespace Galrotro.View.Status
{
    using System.Collections.Generic;
    using Galrotro.Contracts.Common;
    using Galrotro.Contracts.View;
    using Galrotro.Resources;
    using Shared;

    /// <summary>
    /// The Show Connection Status tab that appears on the main toolbar.
    /// </summary>
    internal sealed class StatusRibbonTab : Tab
    {
        #region Fields (2)

        /// <summary>
        /// The KEY value
        /// </summary>
        private const string KEY = "StatusRibbonTab";
        /// <summary>
        /// Key tip that opens this tab from the keyboard.
        /// </summary>
        private const string KEYTIP = "S";
        
        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusRibbonTab" /> class.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        public StatusRibbonTab(IToolbar toolbar)
            : base(KEY, toolbar)
        {
            // Help context and caption share one resource string.
            this.HelpContextName = Strings.ConnectionStatusTabName;
            this.Caption = Strings.ConnectionStatusTabName;
            this.KeyTip = KEYTIP;

            // AddGroups receives the assistant group first, then the connection types group.
            this.AbcRibbonGroup = new AbcRibbonGroup(toolbar);
            this.ConnectionTypesRibbonGroup = new ConnectionTypesRibbonGroup(toolbar);

            var groups = new List<IGroup> { this.AbcRibbonGroup, this.ConnectionTypesRibbonGroup };

            AddGroups(groups);
        }

        #endregion Constructors

        #region Properties (2)

        /// <summary>
        /// Gets the abc ribbon group.
        /// </summary>
        /// <value>
        /// The abc ribbon group.
        /// </value>
        public AbcRibbonGroup AbcRibbonGroup { get; private set; }

        /// <summary>
        /// Gets the connection types ribbon group.
        /// </summary>
        /// <value>
        /// The connection types ribbon group.
        /// </value>
        public ConnectionTypesRibbonGroup ConnectionTypesRibbonGroup { get; private set; }

        #endregion Properties
    }
}
