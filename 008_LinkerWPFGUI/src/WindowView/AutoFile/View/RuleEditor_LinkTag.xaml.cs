/*
 * Code-behind for an editor view that builds its XAML content and hands out the rule held by a
 * RuleEditor_LinkTagModel in its DataContext through IRuleEditor.
 */
using System.Windows.Controls;
using Linker.Engine.AutoFile.Rules.Shared;
using Linker.WPFGUI.Interfaces;
using Linker.WPFGUI.WindowViewModel.AutoFile.ViewModel;

namespace Linker.WPFGUI.WindowView.AutoFile.View
{
    public partial class RuleEditor_LinkTag : IRuleEditor
    {
        //--------------------------------
        // Constructors
        //--------------------------------
        #region Constructors
        public RuleEditor_LinkTag()
        {
            InitializeComponent();
        }
        #endregion

        //--------------------------------
        // Properties
        //--------------------------------
        #region Properties
        public RuleEditor_LinkTagModel ViewModel => (RuleEditor_LinkTagModel)DataContext;
        /// <summary>
        /// Explicit interface member, reachable only through an IRuleEditor reference; it re-reads
        /// ViewModel each time, so with no DataContext it throws NullReferenceException.
        /// </summary>
        Rule_Base IRuleEditor.Rule => ViewModel.Rule;
        #endregion

        
    }
}
