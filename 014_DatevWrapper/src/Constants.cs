/*
 * Length limit below which phone numbers count as internal extensions.
 */
namespace DatevWrapper
{
    public static class Constants
    {
        public static int MAX_INTERN_LENGTH = 4;
    }
}
