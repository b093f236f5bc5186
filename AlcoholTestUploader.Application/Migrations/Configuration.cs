/*
 * Configures Entity Framework code-first migrations for the application context, turning on
 * automatic migrations and registering database initializers for that context type.
 */
using System.Data.Entity;
using System.Data.Entity.Migrations;

namespace AlcoholTestUploader.Application.Migrations
{
    internal sealed class Configuration : DbMigrationsConfiguration<AlcoholTestUploaderContext>
    {
        public Configuration()
        {
            // Lets the schema follow model changes without hand-written migration classes.
            AutomaticMigrationsEnabled = true;
            Database.SetInitializer(new CreateDatabaseIfNotExists<AlcoholTestUploaderContext>());
            Database.SetInitializer(new DropCreateDatabaseIfModelChanges<AlcoholTestUploaderContext>());
        }

        protected override void Seed(AlcoholTestUploaderContext context)
        {
        }
    }
}
