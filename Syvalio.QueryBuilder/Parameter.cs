/*
 * Wraps a query parameter name. The constructor goes through the Name setter, so the stored name
 * is always the current processor's result, never the raw input.
 */
namespace Syvalio.QueryBuilder
{
  public class Parameter
  {
    private string name;

    public string Name
    {
      get { return name; }
      set { name = GetParameterName(value); }
    }

    public Parameter(string parameterName)
    {
      Name = parameterName;
    }

    public override string ToString()
    {
      return this.Name;
    }


    public static string GetParameterName(string parameterName)
    {
      return QueryProcessor.Current.GetParameterName(parameterName);
    }
  }
}
