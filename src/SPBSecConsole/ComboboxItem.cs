/*
 * Pairs a display text with an SPBObject, so a combo box shows Text through ToString while Value
 * keeps the selected object.
 */
namespace SPBSecConsole
{
    public class ComboboxItem
    {
        string _text;
        SPBObject _item;
        public ComboboxItem(string text, SPBObject item)
        {
            _text = text;
            _item = item;
        }
        public string Text { get => _text; set => _text = value; }
        public SPBObject Value { get => _item; set => _item = value; }
        public override string ToString()
        {
            return Text;
        }
    }
}
