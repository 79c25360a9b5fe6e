/*
 * Walks through the framework against a live database. It reads the dialect and connection string
 * from configuration and recreates the Product table with raw SQL. It then saves, updates, lists,
 * counts and deletes products through the active-record methods and prints a SelectBuilder's SQL.
 * Last, it saves one product inside a transaction of the session that the factory gives for a
 * simulated web request.
 */
using System;
using System.IO;
using System.Web;
using Syvalio.QueryBuilder;
using Syvalio.QueryExecutor;
using Syvalio.QueryFramework;
using Syvalio.QueryObjects;

namespace Syvalio.Example
{
    [ActiveRecord]
    public class Product : ActiveRecordBase<Product>
    {
        public Product() { }
        public Product(Session session) : base(session) { }

        [PrimaryKey] public int Id { get; set; }
        [Property(NotNull = true)] public string Name { get; set; }
        [Property] public decimal Price { get; set; }

        public override string ToString() { return Id + " " + Name + " " + Price; }
    }

    public static class Program
    {
        public static void Main()
        {
            QueryFrameworkConfiguration.InitializeFromWebConfig();
            string connectionString = QueryObjectsConfiguration.ConnectionString;
            Console.WriteLine("Dialect: " + QueryFrameworkConfiguration.Dialect);

            Database.ExecuteNonQuery(connectionString, "DROP TABLE IF EXISTS Product");
            // AUTO_INCREMENT leaves Id to the database, and the table was just dropped, so the
            // three saves below get keys 1, 2 and 3.
            Database.ExecuteNonQuery(connectionString, "CREATE TABLE Product (Id INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(50) NOT NULL, Price DECIMAL(10,2))");
            Console.WriteLine("Created table Product");

            foreach (string name in new[] { "Pen", "Book", "Lamp" })
            {
                // Price is 2.5 per letter of the name: Pen 7.5, Book 10.0, Lamp 10.0.
                Product product = new Product { Name = name, Price = name.Length * 2.5m };
                product.Save();
                Console.WriteLine("Saved " + product);
            }

            // Key 2 is Book, the second row saved.
            Product book = Product.FindByPrimaryKey(2);
            book.Price = 19.90m;
            book.Save();
            Console.WriteLine("Updated, then found by key: " + Product.FindByPrimaryKey(2));

            Console.WriteLine("By price, highest first:");
            foreach (Product product in Product.FindAllOrdered("Price DESC"))
                Console.WriteLine("  " + product);
            Console.WriteLine("Count: " + Product.CountAll());

            // Key 1 is Pen, so Book and Lamp remain and the count printed is 2.
            Product.FindByPrimaryKey(1).Delete();
            Console.WriteLine("Deleted 1; count: " + Product.CountAll());

            SelectBuilder builder = new SelectBuilder("Name, Price", "Product");
            builder.Filters.Add("Price", SqlOperator.Greater, 10);
            builder.OrderFields.Add("Name");
            Console.WriteLine("A SelectBuilder's SQL:\n" + builder);

            // One web request, set up as ASP.NET would.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            SessionFactory factory = new SessionFactory();
            // The commit inside the block makes Desk visible to the CountAll after it, which runs
            // without this session and so prints 3.
            using (Session session = factory.GetCurrentSession())
            {
                session.Open();
                session.BeginTransaction();
                Product desk = new Product(session) { Name = "Desk", Price = 120m };
                desk.Save();
                session.Commit();
                Console.WriteLine("Saved in the request's session and committed: " + desk);
            }
            Console.WriteLine("Count: " + Product.CountAll());
        }
    }
}
