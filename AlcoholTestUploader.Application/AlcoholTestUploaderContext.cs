using System.Data.Entity;
using AlcoholTestUploader.Core.Models;

namespace AlcoholTestUploader.Application
{
    /// <summary>
    /// The program's database: its connection comes from the program's App.config (EF6's default
    /// connection factory, SQL Server LocalDB).
    /// </summary>
    public class AlcoholTestUploaderContext : DbContext
    {
        public DbSet<TestData> TestDatas { get; set; }

        public DbSet<LocalizedString> LocalizedStrings { get; set; }
    }
}
