/*
 * Signature for handlers of the text field popup's OK click.
 */
namespace WinClient.UserControls
{
    public delegate void TextFieldPopupOkButtonKlickEventHandler(object sender, TextFieldPopupOkButtonKlickEventArgs e);
}
