/*
 * Defines three unit-of-measure relation codes (bigger, reference, smaller) as string constants.
 * On construction it builds a value/label list in that fixed order, with each label taken from
 * ToString. SelectListItem is a plain text/value pair.
 */
using System.Collections.Generic;

namespace GALREVAN.PIM.Business.Constants
{
    public class UomType
    {
        public const string BIGGER = "bigger";

        public const string REFERENCE = "reference";

        public const string SMALLER = "smaller";

        public UomType()
        {
            // Each new instance builds its own list, and list order follows the order of these Add
            // calls.
            Selects = new List<SelectListItem>();
            Selects.Add(new SelectListItem
            {
                Value = BIGGER,
                Text = ToString(BIGGER),
            });
            Selects.Add(new SelectListItem
            {
                Value = REFERENCE,
                Text = ToString(REFERENCE),
            });
            Selects.Add(new SelectListItem
            {
                Value = SMALLER,
                Text = ToString(SMALLER),
            });
        }

        /// <summary>
        /// This overload takes a code and does not override object.ToString. It returns a fixed
        /// Vietnamese description for each known code, and an empty string for null or any other
        /// code.
        /// </summary>
        public string ToString(string type)
        {
            switch (type)
            {
                case BIGGER:
                    return "Lớn hơn đơn vị đo lường gốc";
                case REFERENCE:
                    return "Đơn vị gốc của nhóm này";
                case SMALLER:
                    return "Nhỏ hơn đơn vị gốc của nhóm này";
            }
            return "";
        }

        public List<SelectListItem> Selects { get; set; }

    }

    public class SelectListItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }

}
