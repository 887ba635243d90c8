/*
 * Declares an empty public class in the WmsCynthia namespace.
 */
namespace WmsCynthia;

public class PlaceholderClass
{
}
