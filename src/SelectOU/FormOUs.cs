/*
 * Builds a modal picker for an Active Directory container. The constructor lists the forest's tree
 * domains and the domains they trust in the left tree, then shows itself as a dialog. Selecting a
 * domain copies its node into the right tree and fills it with the children named Users or
 * Computers, and with every organizational unit below the domain and those children. Each tree
 * node's Tag holds the DirectoryEntry it was built from. OK stores the selected path in result;
 * search errors go through log, which the user can silence.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.DirectoryServices;
using ActiveDs;

namespace SelectOU {
	/// <summary>
	/// Summary description for FormOUs.
	/// </summary>
	public class FormOUs : System.Windows.Forms.Form {
    public string result = null;

    private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.TreeView treeViewDomains;
		private System.Windows.Forms.TreeView treeViewContainers;
    private System.Windows.Forms.Label labelDomains;
    private System.Windows.Forms.Label labelContainer;

    /// <summary>
    /// Expects node.Tag to be a DirectoryEntry. A child that fails is logged and skipped while its
    /// siblings continue. A failure of the search itself is logged and ends the call, so addOUs
    /// never runs for the node.
    /// </summary>
    public void addFirstLevelContainers(TreeNode node) {
      try {
      DirectoryEntry entry = (DirectoryEntry)node.Tag;
      DirectorySearcher searcher = new DirectorySearcher(entry);
      searcher.Filter = "(|(name=Users)(name=Computers))";
      searcher.SearchScope = SearchScope.OneLevel;
      using (searcher)
      using (SearchResultCollection results = searcher.FindAll())
      foreach (SearchResult result in results){
           try {
             DirectoryEntry ent = new DirectoryEntry(result.Path);
             
             TreeNode childNode = new TreeNode(result.Properties["name"][0].ToString());
             childNode.Tag = ent;
             node.Nodes.Add(childNode);
             treeViewDomains.Refresh();                
             addOUs(childNode);
            } catch(Exception e) {
             log("Error encountered while processing " + node.Text + "\n AD error message:" + e.Message); }
      }
      addOUs(node);
      } catch(Exception e) {
        log("Error encountered while processing " + node.Text + "\n AD error message:" + e.Message); }
    }

  /// <summary>
  /// Reads the names of trustedDomain objects directly under CN=System of the given domain DN. Each
  /// name not yet in domains is appended, so retrieveContainers, which keeps reading the list while
  /// this grows it, queues each domain once.
  /// </summary>
  public void addChildDomains(string domain) {
    
    try {
    DirectoryEntry entry = new DirectoryEntry("LDAP://CN=System," + domain);
    DirectorySearcher searcher = new DirectorySearcher(entry);
    searcher.Filter = "((objectclass=trustedDomain))";
    searcher.SearchScope = SearchScope.OneLevel;
    using (searcher)
    using (SearchResultCollection results = searcher.FindAll())
    foreach (SearchResult result in results){
      try {
      string newDomain = result.Properties["name"][0].ToString();
        bool isAlreadyAdded = false;

      foreach (string d in domains) {
        // The match is exact and case-sensitive.
        if (d == newDomain) {
          isAlreadyAdded = true;
          break;
        }
      }
      if (!isAlreadyAdded) {
        domains.Add(newDomain);
      }
      
      } catch(Exception e) {
      log("Error encountered while processing " + domain + "\n AD error message:" + e.Message); }
    }
    } catch (Exception e) {
      log("Error encountered while processing " + domain + "\n AD error message:" + e.Message);
    }
  }



	/// <summary>
	/// Recurses depth-first. Each organizational unit one level below node gets a child node tagged
	/// with a new DirectoryEntry and is then searched in turn, so the whole subtree loads before
	/// the call returns. A failing child is logged and skipped.
	/// </summary>
	public void addOUs(TreeNode node) {
    
    try {
    DirectoryEntry entry = (DirectoryEntry)node.Tag;
    DirectorySearcher searcher = new DirectorySearcher(entry);
    searcher.Filter = "((objectclass=organizationalUnit))";
    searcher.SearchScope = SearchScope.OneLevel;
    using (searcher)
    using (SearchResultCollection results = searcher.FindAll())
    foreach (SearchResult result in results){
      try {
        DirectoryEntry ent = new DirectoryEntry(result.Path);
        
      try {
        result.Properties["objectclass"][0].ToString();
      } catch(Exception) {}

      try {
        result.Properties["objectcategory"][0].ToString();
      } catch(Exception) {}
      
			TreeNode childNode = new TreeNode(result.Properties["name"][0].ToString());
		
			childNode.Tag = ent;
			node.Nodes.Add(childNode);
			addOUs(childNode);
      } catch(Exception e) {
      log("Error encountered while processing " + node.Text + "\n AD error message:" + e.Message); }
    }
    } catch(Exception e) {
      log("Error encountered while processing " + node.Text + "\n AD error message:" + e.Message);
    }
  }

  /// <summary>
  /// processedDomains acts as the head of a queue over domains. Each pass adds one root node, and
  /// addChildDomains may append more names, so the loop ends only when no new trusted domain turns
  /// up.
  /// </summary>
  public void retrieveContainers() {

    
    getTreeDomains();  // retrieves trees (domains in forest)
    while(processedDomains<domains.Count) { 
    string treeName = (string)domains[processedDomains];
    processedDomains++;

    // Turns dotted form into a DN, e.g. corp.example.com becomes DC=corp,DC=example,DC=com.
    string domainName = "DC=" + treeName.Replace(".", ",DC=");
    
    try {
      TreeNode node = new TreeNode(treeName);  // Add New NODE
	    
      DirectoryEntry firstLevel = new DirectoryEntry("LDAP://" + domainName);
      node.Tag = firstLevel;
      treeViewDomains.Nodes.Add(node);
      treeViewDomains.Refresh();

      addChildDomains(domainName);
		} catch (Exception e) {
      log("Error encountered while processing " + treeName + "\n AD error message:" + e.Message); }
    }
    }

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
    /// <summary>
    /// Dotted domain names, first filled by getTreeDomains and then grown by addChildDomains.
    /// </summary>
    ArrayList domains = new ArrayList();
    /// <summary>
    /// Index of the next entry in domains that retrieveContainers will take.
    /// </summary>
    int processedDomains = 0;
    /// <summary>
    /// Set to false once the user answers No in log, after which errors are dropped silently.
    /// </summary>
    bool displayErrors = true;



		/// <summary>
		/// Blocks in ShowDialog before returning, so when construction ends the dialog has already
		/// closed and result is set or null. An exception escaping either step shows a single error
		/// box instead.
		/// </summary>
		public FormOUs()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

      try {
        this.retrieveContainers();
        this.ShowDialog();
        } catch (Exception) {
          MessageBox.Show("Unable to aquire the forest name","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// While displayErrors is true, each message asks whether to keep showing errors.
    /// </summary>
    private void log(string s) {
      if (displayErrors && MessageBox.Show(this, s+"\nContinue showing error messages ?","Error",MessageBoxButtons.YesNo,MessageBoxIcon.Error) == DialogResult.No) {
          displayErrors = false;
      }

    }



		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
      this.treeViewDomains = new System.Windows.Forms.TreeView();
      this.buttonOk = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.statusBar = new System.Windows.Forms.StatusBar();
      this.treeViewContainers = new System.Windows.Forms.TreeView();
      this.labelDomains = new System.Windows.Forms.Label();
      this.labelContainer = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // treeViewDomains
      // 
      this.treeViewDomains.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Bottom)));
      this.treeViewDomains.ImageIndex = -1;
      this.treeViewDomains.Location = new System.Drawing.Point(8, 24);
      this.treeViewDomains.Name = "treeViewDomains";
      this.treeViewDomains.SelectedImageIndex = -1;
      this.treeViewDomains.Size = new System.Drawing.Size(224, 200);
      this.treeViewDomains.TabIndex = 0;
      this.treeViewDomains.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
      // 
      // buttonOk
      // 
      this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
      this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonOk.Location = new System.Drawing.Point(152, 232);
      this.buttonOk.Name = "buttonOk";
      this.buttonOk.TabIndex = 1;
      this.buttonOk.Text = "OK";
      this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
      // 
      // buttonCancel
      // 
      this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
      this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonCancel.Location = new System.Drawing.Point(248, 232);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.TabIndex = 2;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // statusBar
      // 
      this.statusBar.Location = new System.Drawing.Point(0, 258);
      this.statusBar.Name = "statusBar";
      this.statusBar.Size = new System.Drawing.Size(464, 22);
      this.statusBar.TabIndex = 3;
      // 
      // treeViewContainers
      // 
      this.treeViewContainers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.treeViewContainers.ImageIndex = -1;
      this.treeViewContainers.Location = new System.Drawing.Point(240, 24);
      this.treeViewContainers.Name = "treeViewContainers";
      this.treeViewContainers.SelectedImageIndex = -1;
      this.treeViewContainers.Size = new System.Drawing.Size(216, 200);
      this.treeViewContainers.TabIndex = 4;
      this.treeViewContainers.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewContainers_AfterSelect);
      // 
      // labelDomains
      // 
      this.labelDomains.Location = new System.Drawing.Point(16, 8);
      this.labelDomains.Name = "labelDomains";
      this.labelDomains.Size = new System.Drawing.Size(216, 16);
      this.labelDomains.TabIndex = 5;
      this.labelDomains.Text = "Select Domain";
      this.labelDomains.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
      // 
      // labelContainer
      // 
      this.labelContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.labelContainer.Location = new System.Drawing.Point(240, 8);
      this.labelContainer.Name = "labelContainer";
      this.labelContainer.Size = new System.Drawing.Size(216, 16);
      this.labelContainer.TabIndex = 6;
      this.labelContainer.Text = "Select Container";
      this.labelContainer.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
      this.labelContainer.Click += new System.EventHandler(this.label1_Click);
      // 
      // FormOUs
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(464, 280);
      this.Controls.Add(this.labelContainer);
      this.Controls.Add(this.labelDomains);
      this.Controls.Add(this.treeViewContainers);
      this.Controls.Add(this.statusBar);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOk);
      this.Controls.Add(this.treeViewDomains);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.Name = "FormOUs";
      this.Text = "Select Container";
      this.Load += new System.EventHandler(this.FormOUs_Load);
      this.ResumeLayout(false);

    }
		#endregion

    /// <summary>
    /// Reads the names of the forest's trees from the ActiveDs ADSystemInfo object and queues each
    /// one as a string.
    /// </summary>
    private void getTreeDomains() {
      ADSystemInfoClass o = new ADSystemInfoClass();
      object[] o1 = (object[])o.GetTrees();
      string s;
      foreach (object o2 in o1) {
        s = o2.ToString();
        domains.Add(s);
      }
    }

    /// <summary>
    /// Rebuilds the right tree for each selection: a copy of the domain node sharing the same
    /// DirectoryEntry is filled by addFirstLevelContainers.
    /// </summary>
    private void treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e) {
      if (treeViewDomains.SelectedNode.Tag != null) {
      treeViewContainers.Nodes.Clear();
      TreeNode node = new TreeNode(treeViewDomains.SelectedNode.Text);
      node.Tag = treeViewDomains.SelectedNode.Tag;
      treeViewContainers.Nodes.Add(node);
      addFirstLevelContainers(node);
      }
    }

    /// <summary>
    /// Closes without touching result.
    /// </summary>
    private void buttonCancel_Click(object sender, System.EventArgs e) {
      this.Close();
    }

    /// <summary>
    /// With no node selected, the cast throws, the exception is ignored and result keeps its value
    /// before the form closes.
    /// </summary>
    private void buttonOk_Click(object sender, System.EventArgs e) {
      try {
      result =((DirectoryEntry)treeViewContainers.SelectedNode.Tag).Path;
      result = result.Replace("LDAP://","");
      } catch(Exception) {}
            this.Close();
    }

    private void FormOUs_Load(object sender, System.EventArgs e) {
    }

    /// <summary>
    /// Shows the selected container's full LDAP path in the status bar.
    /// </summary>
    private void treeViewContainers_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e) {
      DirectoryEntry entry = (DirectoryEntry)treeViewContainers.SelectedNode.Tag;
      statusBar.Text = entry.Path;
      
    }

    private void label1_Click(object sender, System.EventArgs e) {
    
    }
}
}
