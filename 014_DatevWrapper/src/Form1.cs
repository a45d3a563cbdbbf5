/*
 * Empty Windows Forms window whose layout comes from the designer part.
 */
using System.Windows.Forms;

namespace DatevWrapper
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
    }
}
