// Stand-in for java.lang.CharSequence (Java.Lang.ICharSequence) and java.lang.String, the text a TextWatcher is handed.
namespace Java.Lang
{
    public interface ICharSequence
    {
        int Length();
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string original)
        {
            _value = original ?? "";
        }

        public int Length()
        {
            return _value.Length;
        }

        public override string ToString()
        {
            return _value;
        }
    }
}
