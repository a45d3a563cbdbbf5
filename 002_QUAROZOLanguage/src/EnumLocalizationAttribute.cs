/*
 * Enum-member attribute whose Description is looked up by resource key each time it is read, so
 * the text follows Resources.Culture; a missing entry gives an empty string.
 */
using System.ComponentModel;

namespace QUAROZO.Language
{
    public class EnumLocalizationAttribute : DescriptionAttribute
    {
        private readonly string _resourceID;

        public override string Description {
            get {
                return Resources.ResourceManager.GetString(_resourceID, Resources.Culture) ?? string.Empty;
            }
        }

        public EnumLocalizationAttribute(string resourceKey)
        {
            _resourceID = resourceKey;
        }
    }
}
