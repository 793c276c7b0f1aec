/*
 * Fills link storage with sample content: seven colored tags, a tree of example folders, sample
 * links in two folders, and an "Applications" tag on five of those links. All of it runs inside
 * one large-update scope on storage opened from the exchange. A TreeNavigator over the folder
 * storage turns backslash-separated paths into folders and gets each new folder from CreateFolder.
 * The parameter and result types declared beside the action carry the exchange connection in and a
 * fixed completion message out.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Collections;
using Linker.Engine.Exchange.Import.Source;
using Linker.Engine.Exchange.Import.Target;
using Linker.Engine.Interfaces;
using Linker.Engine.Shared;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Data.Model.Structure.Extras;
using System.Windows.Media;
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Interface.Storage;

namespace Linker.Engine.Actions.Exchange.Import.General
{
    /// <summary>
    /// Used to storage internal information used to exchange data using the file system.
    /// </summary>
    internal class NewDocumentVALMEMEXParams
    {
        /// <summary>
        /// Get or set exchange connection to the online data.
        /// </summary>
        public AsyncExchangeUpdate Exchange { get; set; }
    }

    /// <summary>
    /// The new document async action result
    /// </summary>
    public class NewDocumentVALMEMEXResult : IRefreshResult, IMessageResult, IRefreshResultCount
    {
        /// <summary>
        /// Gets a result message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; set; }

        /// <summary>
        /// Gets the page elements modified by the update.
        /// </summary>
        /// <value>The elements.</value>
        public Constant.DisplayElements Elements => Constant.DisplayElements.Display;
    }

    /// <summary>
    /// Action run by the async worker. Initialise and Abandon do nothing, so all work happens in
    /// Execute.
    /// </summary>
    internal class NewDocumentVALMEMEXAction : IAsynAction<NewDocumentVALMEMEXParams, NewDocumentVALMEMEXResult>
    {
        public void Initialise(Monitor<NewDocumentVALMEMEXParams, NewDocumentVALMEMEXResult> monitor)
        {
        }

        public void Execute(Monitor<NewDocumentVALMEMEXParams, NewDocumentVALMEMEXResult> monitor)
        {
            using (IWebLynxStorage ling = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (ling.EnterLargeLinkUpdate())
                {
                    monitor.Initialise("Creating VALMEMEX links");
                    // The navigator starts from a new home folder built by Folder.CreateHome,
                    // obtains new folders from CreateFolder, and cleans paths with
                    // FolderHelper.CleanFolderPath.
                    TreeNavigator<System.Guid, Folder> navigator =
                                        new TreeNavigator<System.Guid, Folder>(
                                            ling.FolderStorage, Folder.CreateHome(),
                                            CreateFolder,
                                            FolderHelper.CleanFolderPath);

                    // Tag colors are stored as integers, so each WPF Colors value goes through
                    // DisplayColor.ColorToInt. The returned tag objects are not kept, because none
                    // of these six tags is attached to a link here.
                    ling.TagStorage.AddItem(Tag.Create("Reading List",DisplayColor.ColorToInt(Colors.Brown)));
                    ling.TagStorage.AddItem(Tag.Create("Favorite", DisplayColor.ColorToInt(Colors.DarkGreen)));
                    ling.TagStorage.AddItem(Tag.Create("Reference", DisplayColor.ColorToInt(Colors.BurlyWood)));
                    ling.TagStorage.AddItem(Tag.Create("Blog", DisplayColor.ColorToInt(Colors.BlueViolet)));
                    ling.TagStorage.AddItem(Tag.Create("Personal", DisplayColor.ColorToInt(Colors.PaleVioletRed)));
                    ling.TagStorage.AddItem(Tag.Create("Professional", DisplayColor.ColorToInt(Colors.Gainsboro)));

                    // Each interpolated verbatim string only joins literals, so this path is
                    // Example Folders\Administration\Bank. The MoveTo results are discarded; only
                    // the calls' effect on the folder tree is used.
                    navigator.MoveTo($@"{"Example Folders"}\{"Administration"}\{"Bank"}");
                    navigator.MoveTo($@"{"Example Folders"}\{"Administration"}\{"Insurance"}");
                    navigator.MoveTo($@"{"Example Folders"}\{"Administration"}\{"Tax"}");
                    // Entertainment is visited on its own before its subfolders, and so is Food.
                    // Places To See is only reached through the paths of its children.
                    navigator.MoveTo($@"{"Example Folders"}\{"Entertainment"}");
                    navigator.MoveTo($@"{"Example Folders"}\{"Entertainment"}\{"Books"}");
                    navigator.MoveTo($@"{"Example Folders"}\{"Entertainment"}\{"Cinema"}");
                    navigator.MoveTo($@"{"Example Folders"}\{"Entertainment"}\{"Music"}");
                    navigator.MoveTo($@"{"Example Folders"}\{"Food"}");
                    navigator.MoveTo($@"{"Example Folders"}\{"Food"}\{"Recipes"}");
                    navigator.MoveTo($@"{"Example Folders"}\{"Food"}\{"Restaurants"}");
                    navigator.MoveTo($@"{"Example Folders"}\{"News"}");
                    navigator.MoveTo($@"{"Example Folders"}\{"Places To See"}\{"Cities"}");
                    navigator.MoveTo($@"{"Example Folders"}\{"Places To See"}\{"Museums"}");
                    navigator.MoveTo($@"{"Example Folders"}\{"Places To See"}\{"Vacation"}");
                    navigator.MoveTo($@"{"Example Folders"}\{"Shopping"}");

                    // MoveTo with an empty path returns the folder that the first batch of links
                    // goes into. CreateLinkViewUpdateFolder wraps that folder as the target for
                    // AddItem.
                    var folderUpdate = ling.CreateLinkViewUpdateFolder(navigator.MoveTo(string.Empty));

                    LinkViewCollection importCollection;
                    importCollection = new LinkViewCollection();
                    // LinkViewCollection.Add takes an array of URLs. The collection is then
                    // enumerated, and each item is passed to the folder update.
                    importCollection.Add(new[]
                        {
                            "https://www.samplevendor.example", "https://www.samplevendor.example/Products",
                            "https://www.samplevendor.example/Products/WebLynx",
                            "https://www.samplevendor.example/Products/WebLynx/Information"
                        });

                    foreach (var item in importCollection)
                        folderUpdate.AddItem(item);

                    // The WebLynx product page appears in this second list as well, so it is added
                    // to both folders.
                    folderUpdate = ling.CreateLinkViewUpdateFolder(navigator.MoveTo($@"{"Software"}\{"Sample Vendor Apps"}"));
                    importCollection = new LinkViewCollection();
                    importCollection.Add(new []
                        {
                            "https://www.samplevendor.example/Products/Editor",
                            "https://www.samplevendor.example/Products/DataCleaner",
                            "https://www.samplevendor.example/Products/WebLynx",
                            "https://www.samplevendor.example/Products/Renamer",
                            "https://www.samplevendor.example/Products/HTMLCleaner"
                        });

                    foreach (var item in importCollection)
                        folderUpdate.AddItem(item);

                    // Unlike the earlier tags, this tag's returned item is kept, because the tag
                    // update below is built from it.
                    var tagItem = ling.TagStorage.AddItem(Tag.Create("Applications", DisplayColor.ColorToInt(Colors.Gold)));
                    // The tag update is built from a one-element array holding the Applications
                    // tag. The same five URLs as the folder above are listed again, and each is
                    // passed to this update.
                    var linkUpdate = ling.CreateLinkViewUpdateTags(new[] { tagItem });

                    importCollection = new LinkViewCollection();
                    importCollection.Add(new[]
                        {
                            "https://www.samplevendor.example/Products/Editor",
                            "https://www.samplevendor.example/Products/DataCleaner",
                            "https://www.samplevendor.example/Products/WebLynx",
                            "https://www.samplevendor.example/Products/Renamer",
                            "https://www.samplevendor.example/Products/HTMLCleaner"
                        });

                    foreach (var item in importCollection)
                        linkUpdate.AddItem(item);

                    monitor.SetMessageTemplate("Processed");
                }
            }
            // The result is set after storage has been disposed, so the large-update scope has
            // already ended.
            monitor.Result = new NewDocumentVALMEMEXResult { Message = "Initialization complete" };
            monitor.SetMessageTemplate("Initialization complete");
        }

        public void Abandon()
        {
        }

        /// <summary>
        /// Factory the navigator calls for a new folder: the parent ID is the navigator's current
        /// location and the depth is copied from the navigator. For example, if the navigator
        /// stands at Administration when asked for Bank, the new Bank folder gets Administration's
        /// ID as its parent.
        /// </summary>
        private static Folder CreateFolder(TreeNavigator<System.Guid, Folder> treeNavigator, string strName)
        {
            var folderItem = Folder.Create(treeNavigator.Location.ID, strName);
            folderItem.Depth = treeNavigator.Depth;
            return folderItem;
        }
    }
}
