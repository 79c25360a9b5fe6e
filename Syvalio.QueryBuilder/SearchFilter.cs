/*
 * Represents one filter of a WHERE or HAVING condition: an expression plus the union to its
 * neighbour and a negation flag from SearchPredicate. Raw text becomes a StringExpression kept
 * word for word, while operands and an operator become a CompareExpression formatted at
 * construction. The constructor overloads all lead into three bodies. Only the overload taking
 * just the left operand, operator and right operand passes Unknown, which lets the right side's
 * type be guessed.
 */
using System;

namespace Syvalio.QueryBuilder
{
  public class SearchFilter : SearchPredicate, ICloneable
  {
    /// <summary>
    /// Either a StringExpression or a CompareExpression, depending on which constructor built the
    /// filter.
    /// </summary>
    internal Expression Expression;

    public SearchFilter(string filter) : this(FilterUnion.NotSet, false, filter) { }
    public SearchFilter(FilterUnion union, string filter) : this(union, false, filter) { }
    public SearchFilter(bool negative, string filter) : this(FilterUnion.NotSet, negative, filter) { }

    public SearchFilter(FilterUnion union, bool negative, string filter)
    {
      this.ExternalUnion = union;
      this.Negative = negative;
      this.Expression = new StringExpression(filter);
    }

    public SearchFilter(object leftExpression, SqlOperator compareOperation, object rightExpression)
      : this(leftExpression, compareOperation, rightExpression, ExpressionType.Unknown) { }
    public SearchFilter(object leftExpression, SqlOperator compareOperation, object rightExpression, ExpressionType rightExpressionType)
      : this(FilterUnion.NotSet, false, leftExpression, compareOperation, rightExpression, rightExpressionType) { }

    public SearchFilter(FilterUnion union, object leftExpression, SqlOperator compareOperation, object rightExpression)
      : this(union, false, leftExpression, compareOperation, rightExpression) { }
    /// <summary>
    /// Like the union and negative variants, this overload defaults the right side to Complex, so
    /// no type guessing takes place.
    /// </summary>
    public SearchFilter(bool negative, object leftExpression, SqlOperator compareOperation, object rightExpression)
      : this(negative, leftExpression, compareOperation, rightExpression, ExpressionType.Complex) { }
    public SearchFilter(bool negative, object leftExpression, SqlOperator compareOperation, object rightExpression, ExpressionType rightExpressionType)
      : this(FilterUnion.NotSet, negative, leftExpression, compareOperation, rightExpression, rightExpressionType) { }
    public SearchFilter(FilterUnion union, bool negative, object leftExpression, SqlOperator compareOperation, object rightExpression)
      : this(union, negative, leftExpression, compareOperation, rightExpression, ExpressionType.Complex) { }

    /// <summary>
    /// Routes through the five-argument overload with a null left operand, so the CompareExpression
    /// stores no left side and the right type is Complex.
    /// </summary>
    public SearchFilter(SqlOperator compareOperation, object rightExpression) : this(FilterUnion.NotSet, false, null, compareOperation, rightExpression) { }
    public SearchFilter(bool negative, SqlOperator compareOperation, object rightExpression) : this(FilterUnion.NotSet, negative, compareOperation, rightExpression) { }
    public SearchFilter(FilterUnion union, SqlOperator compareOperation, object rightExpression) : this(union, false, compareOperation, rightExpression) { }
    public SearchFilter(FilterUnion union, bool negative, SqlOperator compareOperation, object rightExpression)
    {
      this.ExternalUnion = union;
      this.Negative = negative;
      this.Expression = new CompareExpression(compareOperation, rightExpression);
    }

    public SearchFilter(FilterUnion union, bool negative, object leftExpression, SqlOperator compareOperation, object rightExpression, ExpressionType rightExpressionType)
    {
      this.ExternalUnion = union;
      this.Negative = negative;
      this.Expression = new CompareExpression(leftExpression, compareOperation, rightExpression, rightExpressionType);
    }

    public override object Clone()
    {
      // The clone holds the rendered text as a StringExpression, so it no longer keeps the
      // operator or operands separately, only their current output.
      return new SearchFilter(this.ExternalUnion, this.Negative, this.Expression.ToString());
    }

    public override string GetPredicateExpression()
    {
      return this.Expression.ToString();
    }
  }
}
