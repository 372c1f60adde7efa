/*
 * Covers faces and club pictures through the protocol classes and the face view model, using the
 * shared fixture's server and isolated store. Three helpers read back what the library wrote: a
 * stored file's bytes, an expected file from the test output's data folder, and each face row's
 * download status. The face test lists faces, stores them, waits for automatic thumbnail downloads
 * and then fetches full images one by one; the club test lists activities, pages through one
 * activity's pictures, and checks that likes count once per session.
 */
using System;
using System.IO;
using System.Linq;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Database;
using QuickTransferLibV2.Protocol;
using Xunit;

namespace Tests
{
    // Faces and the club (shared pictures) against the replacement server.
    [Collection("QuickTransferLibV2")]
    public class QuickTransferClubTests
    {
        readonly QuickTransferFixture m_Fixture;

        public QuickTransferClubTests(QuickTransferFixture fixture)
        {
            m_Fixture = fixture;
        }

        /// <summary>
        /// FileMode.Open requires the file to exist; the whole content is copied into memory for a
        /// byte comparison.
        /// </summary>
        static byte[] Stored(string path)
        {
            using (var stream = GlobalConfigInstance.m_IsolatedStorage.OpenFile(path, FileMode.Open, FileAccess.Read))
            {
                var copy = new MemoryStream();
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        static byte[] DataFile(string name)
        {
            return File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", name));
        }

        /// <summary>
        /// Opens a new DatabaseContent on every call, since WaitFor calls it repeatedly while
        /// downloads save statuses.
        /// </summary>
        static FaceDownloadStatus[] Statuses()
        {
            return new DatabaseContent(QuickTransferFixture.ConnectionString).tab_FaceList.Select(f => f.FaceStatus).ToArray();
        }

        [Fact]
        public void FacesAreListedStoredAndDownloaded()
        {
            string sid = QuickTransferFixture.LogonSid(m_Fixture.NewAccount("pw-faces"), "pw-faces");
            FaceList_Response faces = QuickTransferFixture.Run<FaceList_Response>(cb => new FaceListProtocol(sid, 1, cb).ProtocolRun()).resp;
            // The three faces sit three levels deep in the response.
            Assert.Equal(3, faces._faceListValue._faceListInfo._faceListValue.Length);

            FaceContentViewModel model = GlobalConfigInstance.FaceViewModel;
            model.UpdataFaces(faces);
            var stored = new DatabaseContent(QuickTransferFixture.ConnectionString).tab_FaceList.ToList();
            // Names are sorted so the check doesn't depend on the order the rows come back in.
            Assert.Equal(new[] { "大笑", "微笑", "难过" }, stored.Select(f => f.FaceName).OrderBy(n => n));
            // AutoDownloadFaces fetches the thumbnails one after another, then saves their status
            QuickTransferFixture.WaitFor(() => Statuses().All(s => s == FaceDownloadStatus.ThumbDownloaded), 15);

            foreach (FaceContent face in stored)
            {
                Assert.StartsWith("/Faces/Thumb/", face.ThumbPath);
                // Each thumbnail must be stored under /Faces/Thumb/ with exactly the bytes of
                // face_t.png.
                Assert.Equal(DataFile("face_t.png"), Stored(face.ThumbPath));
                // one at a time, as a page asks for them
                model.DownloadFaceImage(face.AutoId);
                QuickTransferFixture.WaitFor(() => GlobalConfigInstance.m_IsolatedStorage.FileExists(face.ImagePath), 15);
                Assert.Equal(DataFile("face.png"), Stored(face.ImagePath));
            }
            // FaceDownloadStatus is used as flags: after the full images, each row must carry both
            // bits, not only ImageDownloaded.
            QuickTransferFixture.WaitFor(() => Statuses().All(s => s == (FaceDownloadStatus.ThumbDownloaded | FaceDownloadStatus.ImageDownloaded)));

            // An unknown session is refused with a non-zero code.
            Assert.NotEqual(0, QuickTransferFixture.Run<FaceList_Response>(cb => new FaceListProtocol("UNKNOWN", 1, cb).ProtocolRun()).resp._ResualtCode);
        }

        [Fact]
        public void ClubActivitiesPagesDetailsAndLikes()
        {
            string sid = QuickTransferFixture.LogonSid(m_Fixture.NewAccount("pw-club"), "pw-club");
            string other = QuickTransferFixture.LogonSid(m_Fixture.NewAccount("pw-club2"), "pw-club2");

            ClubIntroInfo[] activities = QuickTransferFixture.Run<ClubGetIntro_Response>(cb => new ClubGetIntroProtocol(sid, 1, cb).ProtocolRun()).resp._clubInfoValue;
            Assert.Equal(new[] { "春天的照片", "我的宠物" }, activities.Select(a => a._clubName));

            // The last argument is the start position: 0 gives pictures 101 and 102 with a next
            // item flagged, and _nextPos then gives 103 with none left.
            ClubDetail first = QuickTransferFixture.Run<ClubGetDetail_Response>(cb => new ClubGetDetailProtocol(sid, 1, 1, 1, 1, 2, 0, cb).ProtocolRun()).resp._clubDetailValue;
            Assert.Equal(new long[] { 101, 102 }, first._clubInfo._clubDetialList.Select(p => p._pictureId));
            Assert.Equal(1, first._clubInfo._haveNextItem);
            Assert.Equal("春游", first._clubAdvInfo._advName);
            ClubInfo second = QuickTransferFixture.Run<ClubGetDetail_Response>(cb => new ClubGetDetailProtocol(sid, 1, 1, 3, 1, 2, first._clubInfo._nextPos, cb).ProtocolRun()).resp._clubDetailValue._clubInfo;
            Assert.Equal(new long[] { 103 }, second._clubDetialList.Select(p => p._pictureId));
            Assert.Equal(0, second._haveNextItem);
            // A start position of 10 lies past the three pictures and yields an empty list, not an
            // error.
            ClubInfo past = QuickTransferFixture.Run<ClubGetDetail_Response>(cb => new ClubGetDetailProtocol(sid, 1, 1, 3, 1, 2, 10, cb).ProtocolRun()).resp._clubDetailValue._clubInfo;
            Assert.Empty(past._clubDetialList);

            ClubGetPicDetail_Response before = QuickTransferFixture.Run<ClubGetPicDetail_Response>(cb => new ClubGetPicDetailProtocol(sid, 102, 1, cb).ProtocolRun()).resp;
            Assert.Equal("公园", before._pictureContent);
            // Liking twice from one session must raise the count by one only, and marks the
            // picture as liked just for that session.
            Assert.Equal(0, QuickTransferFixture.Run<ClubSetPicCount_Response>(cb => new ClubSetPicCountProtocol(sid, 102, 2, cb).ProtocolRun()).resp._ResualtCode);
            QuickTransferFixture.Run<ClubSetPicCount_Response>(cb => new ClubSetPicCountProtocol(sid, 102, 2, cb).ProtocolRun());
            ClubGetPicDetail_Response liked = QuickTransferFixture.Run<ClubGetPicDetail_Response>(cb => new ClubGetPicDetailProtocol(sid, 102, 1, cb).ProtocolRun()).resp;
            Assert.Equal(before._likeCount + 1, liked._likeCount);
            Assert.Equal(1, liked._hasLike);
            Assert.Equal(0, QuickTransferFixture.Run<ClubGetPicDetail_Response>(cb => new ClubGetPicDetailProtocol(other, 102, 1, cb).ProtocolRun()).resp._hasLike);

            // An unknown picture id and an unknown session are each refused with a non-zero code.
            Assert.NotEqual(0, QuickTransferFixture.Run<ClubGetPicDetail_Response>(cb => new ClubGetPicDetailProtocol(sid, 999, 1, cb).ProtocolRun()).resp._ResualtCode);
            Assert.NotEqual(0, QuickTransferFixture.Run<ClubSetPicCount_Response>(cb => new ClubSetPicCountProtocol("UNKNOWN", 102, 2, cb).ProtocolRun()).resp._ResualtCode);
        }
    }
}
