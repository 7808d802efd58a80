/*
 * Picks the result check from one flag: ignoring warnings gives the errors-only check, otherwise
 * warnings also count as failures.
 */
namespace VALNEVIK.Huxley.ValidationFramework.Assertions
{
    public static class ValidationStrategyFactory
    {
        public static ICheckValidationResults Create(bool ignoreWarnings)
        {
            if (ignoreWarnings)
            {
                return new CheckForErrorsOnlyStrategy();
            }
            
            return new TreatWarningsAsErrorsStrategy();
        }
    }
}
