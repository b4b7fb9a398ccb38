/*
 * Declares whether an object is additional or required.
 */
namespace TriangleChecker
{
	public enum TypeOfObject
	{
		Additional,
		Required
	}
}
