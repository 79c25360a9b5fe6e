namespace Syvalio.QueryBuilder
{
    /// <summary>
    /// Determines whether the selection will include all the results or will exclude duplicates.
    /// </summary>
    public enum SelectionTypes
    {
        /// <summary>
        /// Specifies that the selection will include all the results.
        /// </summary>
        All,
        /// <summary>
        /// Specifies that the selection will exclude duplicates.
        /// </summary>
        Distinct
    }

    /// <summary>
    /// Specifies the types of joins that can be used in a JOIN clause.
    /// </summary>
    public enum JoinTypes
    {
        /// <summary>
        /// Specifies the inner join type.
        /// </summary>
        Inner,
        /// <summary>
        /// Specifies the left join type.
        /// </summary>
        Left,
        /// <summary>
        /// Specifies the right join type.
        /// </summary>
        Right,
        /// <summary>
        /// Specifies the full join type.
        /// </summary>
        Full
    }

    /// <summary>
    /// Specifies the direction of data sorting.
    /// </summary>
    public enum OrderDirection
    {
        /// <summary>
        /// Specifies ascending order.
        /// </summary>
        Asc,
        /// <summary>
        /// Specifies descending order.
        /// </summary>
        Desc
    }

    /// <summary>
    /// Represents syntax types of the INSERT statement.
    /// </summary>
    public enum InsertTypes
    {
        /// <summary>
        /// Indicates that the syntax type isn't set.
        /// </summary>
        Unknown,
        /// <summary>
        /// Indicates syntax type that consist of only VALUES keyword and a comma-delimited values placed between parentheses. 
        /// They values implied to be quoted properly
        /// </summary>
        OnlySimpleValues,
        /// <summary>
        /// Indicates syntax type that consist of the VALUES keyword and the table field list between parenteses. 
        /// The values are implied to be specified as filter parameters.
        /// </summary>
        OnlyFieldsAndParameters
    }

    /// <summary>
    /// Represents WHERE clause operators.
    /// </summary>
    public enum SqlOperator
    {
        /// <summary>
        /// Equals operator.
        /// </summary>
        Equals,
        /// <summary>
        /// Distinct operator.
        /// </summary>
        Distinct,
        /// <summary>
        /// Greater than operator.
        /// </summary>
        Greater,
        /// <summary>
        /// Greater than or equal operator.
        /// </summary>
        GreaterOrEqual,
        /// <summary>
        /// Less than operator.
        /// </summary>
        Less,
        /// <summary>
        /// Less than or equal operator
        /// </summary>
        LessOrEqual,
        /// <summary>
        /// Like operator.
        /// </summary>
        Like,
        /// <summary>
        /// Not Like operator.
        /// </summary>
        NotLike,
        /// <summary>
        /// Is null operator.
        /// </summary>
        IsNull,
        /// <summary>
        /// Is not null operator.
        /// </summary>
        IsNotNull,
        /// <summary>
        /// Contains operator.
        /// </summary>
        Contains,
        /// <summary>
        /// In operator.
        /// </summary>
        In,
        /// <summary>
        /// Not In operator.
        /// </summary>
        NotIn,
        /// <summary>
        /// Exist operator.
        /// </summary>
        Exists,
        /// <summary>
        /// Is operator.
        /// </summary>
        Is

    }


    /// <summary>
    /// Determines the union type between filters.
    /// </summary>
    public enum FilterUnion
    {
        /// <summary>
        /// Specifies that the union isn't set.
        /// </summary>
        NotSet,
        /// <summary>
        /// Specifies that the filters must be united with the "AND" operator.
        /// </summary>
        And,
        /// <summary>
        /// Specifies that the filters must be united with the "OR" operator.
        /// </summary>
        Or
    }

    /// <summary>
    /// Defines the type of expression.
    /// </summary>
    public enum ExpressionType
    {
        /// <summary>
        /// Specifies that the type of expression isn't set.
        /// </summary>
        Unknown,

        /// <summary>
        /// Specifies that the type of expression is primitive. If primitive, the value might be surrounded by quotation marks.
        /// </summary>
        Primitive,

        /// <summary>
        /// Specifies the type of expression is complex. The value might be a table column name, a parameter or a function.
        /// Complex type always ignores surrounding quotation marks.
        /// </summary>
        Complex
    }
}
