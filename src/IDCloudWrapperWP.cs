/// <summary>
/// Declares an empty class with no fields, methods or cloud behavior.
/// </summary>
public class IDCloudWrapperWP
{
}
