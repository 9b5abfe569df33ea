/*
 * Three promotion states; None is zero, so it is the default value.
 */
namespace Platform.CrossPromo
{
    public enum PromotionState
    {
        None,
        Active,
        Disabled
    }

}
