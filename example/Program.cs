// A caller of Catalogue.Data: migrates, stores a user with a subscription, lists users' subscriptions.
using Catalogue.Data;
using Catalogue.Data.Entities;
using Microsoft.EntityFrameworkCore;

// Exits with code 2 unless given exactly one argument. It then applies any pending migrations and
// saves a new user, a subscription to a freshly generated product id, and the access row joining
// them. Finally it prints each stored user's email with that user's subscription ids, sorted by
// email.
if (args.Length != 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- EMAIL");
    return 2;
}

var connection = Environment.GetEnvironmentVariable("CATALOGUE_CONNECTION")
    ?? "Host=localhost;Username=postgres;Password=postgres;Database=catalogue";
using var db = new CatalogueDbContext(new DbContextOptionsBuilder<CatalogueDbContext>().UseNpgsql(connection).Options);
db.Database.Migrate();

var user = new CatalogueUser { Id = Guid.NewGuid(), Email = args[0] };
var subscription = new Subscription { Id = Guid.NewGuid(), IdProduct = Guid.NewGuid(), StartDate = DateTime.UtcNow };
// One SaveChanges inserts all three rows, and EF orders the inserts so that both referenced rows
// exist before the access row.
db.AddRange(user, subscription, new UserAccess { IdUser = user.Id, IdSubscription = subscription.Id });
db.SaveChanges();

foreach (var each in db.Users.OrderBy(u => u.Email).ToList())
{
    var subscriptions = db.UserAccesses.Where(a => a.IdUser == each.Id).Select(a => a.IdSubscription).ToList();
    Console.WriteLine($"{each.Email}: {string.Join(", ", subscriptions)}");
}

return 0;
