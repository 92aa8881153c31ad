using System.Collections;
using System.Windows.Forms;


namespace SPBSecConsole
{
    /// <summary>
    /// Implements the manual sorting of tree nodes.
    /// </summary>
    public class NodeSorter : IComparer
    {
        private bool isNamespaceEnabled;

        public NodeSorter(bool isNSEnabled)
        {
            this.isNamespaceEnabled = isNSEnabled;
        }

        //Método que compara dois objetos do tipo TreeNode
        public int Compare(object x, object y)
        {
            TreeNode tx = x as TreeNode;
            TreeNode ty = y as TreeNode;

            // Turns the namespace flag into a level offset, so every level test below shifts one
            // deeper when namespaces form the top level.
            int levelOffset = this.isNamespaceEnabled ? 1 : 0;

            // Coloca os chaves não associadas no final da lista
            if (tx.Level == levelOffset && tx.Text == "Chaves não associadas")
            {
                // Returning 1 before any other test keeps the unassigned-keys group last whatever
                // node it meets.
                return 1;
            }

            // Coloca os chaves não associadas no final da lista
            if (ty.Level == levelOffset && ty.Text == "Chaves não associadas")
            {
                return -1;
            }

            // Verifica se existe chaveprivada no certificado
            if (tx.Level == 1 + levelOffset && VerifyPrivateKey(tx.Nodes) && !VerifyPrivateKey(ty.Nodes))
            {
                return -1;
            }

            // Verifica se existe chaveprivada no certificado
            if (tx.Level == 1 + levelOffset && VerifyPrivateKey(ty.Nodes) && !VerifyPrivateKey(tx.Nodes))
            {
                return 1;
            }

            // Quando estiver ativo, posiciona na tela no topo da lista
            if (tx.Level == 2 + levelOffset && ((SPBObject)tx.Tag).IsActive != ((SPBObject)ty.Tag).IsActive)
            {
                return ((SPBObject)tx.Tag).IsActive ? -1 : 1;
            }

            //Retorno da comparação dos textos
            return string.Compare(tx.Text, ty.Text);

        }

        /// <summary>
        /// Reads only the first active child; returns false when the collection is empty or has no
        /// active child.
        /// </summary>
        private bool VerifyPrivateKey(TreeNodeCollection treeNodeCollection)
        {
            bool IsPrivateKeyPresent = false;
            SPBObject spbobj;

            foreach (TreeNode tnAux in treeNodeCollection)
            {

                spbobj = tnAux.Tag as SPBObject;
                if (spbobj.IsActive)
                {
                    IsPrivateKeyPresent = spbobj.IsPrivateKeyPresent;
                    break;
                }

            }

            return IsPrivateKeyPresent;
        }
    }
}
