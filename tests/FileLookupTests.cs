/*
 * Checks the object queries' file lookups on TestIndex. GetFilePaths turns object IDs into root
 * plus relative paths, and GetAllRelativePathsContainingSubPath lists relative paths under a root
 * that lie below a sub path, with null for a root the index lacks.
 */
using System.Linq;
using DataModelAbstraction;
using NewBL;
using Xunit;

namespace NewBL.Tests
{
    public class FileLookupTests
    {
        [Fact]
        public void FilesOfObjectsAndPathsUnderARoot()
        {
            var index = TestIndex.Create();
            var object_queries = new NewBL_ClassFactory().CreateObjectQueries();
            // The two extra rows give object 10 a second file under root folder 1 and object 18 a
            // file under root folder 2; neither shows up in the expected paths below.
            index.Files.Add(new FileDMA { ObjectId = 10, RootFolderID = 1, Path = "plan_copy.dcm" });
            index.Files.Add(new FileDMA { ObjectId = 18, RootFolderID = 2, Path = "elsewhere.dcm" });

            // The three object IDs yield only two paths.
            Assert.Equal(new[] { "/data/ct/1.dcm", "/data/plan.dcm" },
                object_queries.GetFilePaths(new long[] { 10, 12, 18 }, index).Select(file => file.Root + file.Relative).OrderBy(path => path));
            Assert.Equal(new[] { "stub/dose.dcm", "stub/image.dcm" }, object_queries.GetAllRelativePathsContainingSubPath("/data/", "stub/", index));
            // A sub path that names a file gives an empty result, not null.
            Assert.Empty(object_queries.GetAllRelativePathsContainingSubPath("/data/", "dose.dcm/", index));
            // An unknown root gives null, which sets it apart from a known root with no matches.
            Assert.Null(object_queries.GetAllRelativePathsContainingSubPath("/other/", "stub/", index));
        }
    }
}
