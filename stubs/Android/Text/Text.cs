// Stand-in for the Android.Text members an EditText uses: InputTypes, IInputFilter, ITextWatcher, IEditable,
// ISpanned and the plain SpannedString / SpannableStringBuilder texts handed to them.
using System;
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 0x1,
        ClassNumber = 0x2,
        ClassPhone = 0x3,
        ClassDatetime = 0x4,
        NumberVariationPassword = 0x10,
        TextVariationPassword = 0x80,
        TextVariationVisiblePassword = 0x90,
        NumberFlagSigned = 0x1000,
        NumberFlagDecimal = 0x2000,
    }

    public interface ISpanned : ICharSequence
    {
    }

    public interface IEditable : ISpanned
    {
    }

    /// <summary>Checks or changes text before an EditText takes it: returns the replacement, or null to keep source.</summary>
    public interface IInputFilter
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }

    public class SpannedString : Java.Lang.Object, ISpanned
    {
        private readonly string text;

        public SpannedString(string source)
        {
            text = source ?? "";
        }

        public int Length() => text.Length;

        public override string ToString() => text;
    }

    public class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        private readonly string text;

        public SpannableStringBuilder(string text)
        {
            this.text = text ?? "";
        }

        public int Length() => text.Length;

        public override string ToString() => text;
    }
}
