/*
 * Declares a delegate that takes a target and rule arguments and returns a bool.
 */
namespace VALNEVIK.Huxley.ValidationFramework
{
    public delegate bool BusinessRuleHandler(object target, BusinessRuleArgs e);
}
