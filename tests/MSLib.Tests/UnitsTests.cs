/*
 * Tests the MSLib.Units data classes: status flags on Unit, the requestor stack in RequestObj and
 * what a copy shares, CopyData keeping the target's UIDs, and BinaryFormatter round trips of
 * StorageServer and PtzCtrl. The alias binds Record to MSLib.Units.Record.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MSLib.Units;
using Xunit;
using Record = MSLib.Units.Record;

namespace MSLib.Tests
{
    public class UnitsTests : RootTest
    {
        [Fact]
        public void UnitStatusFlagsAreSetAddedAndSubtracted()
        {
            Unit camera = new Unit() { m_nType = UNIT_TYPE.CAMERA, m_strName = "cam1" };
            // Setting 0x1 and then adding 0x4 gives 0x5; subtracting 0x1 leaves 0x4.
            camera.SetUnitStatus(0x1);
            camera.AddUnitStatus(0x4);
            Assert.Equal(0x5, camera.m_nStatus);
            camera.SubtractUnitStatus(0x1);
            Assert.Equal(0x4, camera.m_nStatus);
        }

        [Fact]
        public void RequestorChainOfACopyIsItsOwn()
        {
            RequestObj req = new RequestObj();
            req.PushRequestor((MAN_TYPE)1, 10);
            req.PushRequestor((MAN_TYPE)2, 20);

            RequestObj copy = req.Copy();
            MAN_TYPE man = MAN_TYPE.NONE;
            uint seq = 0;
            // PopRequestor returns how many entries are left and hands back the top entry, so the
            // last pushed pair (2, 20) comes off first.
            Assert.Equal(1, copy.PopRequestor(ref man, ref seq));
            Assert.Equal((MAN_TYPE)2, man);
            Assert.Equal(20u, seq);
            Assert.Equal((MAN_TYPE)1, copy.PeekLastManType());
            Assert.Equal(10u, copy.PeekLastSeqID());

            // the original keeps both, newest on top
            Assert.Equal(20u, req.PeekLastSeqID());
            // The copy pops from its own requestor stack while still holding the same m_lstData
            // instance as the original.
            Assert.Same(req.m_lstData, copy.m_lstData);

            // Popping the last entry returns 0; popping an empty stack returns -1 and leaves the
            // ref values as they were (1 and 10).
            Assert.Equal(0, copy.PopRequestor(ref man, ref seq));
            Assert.Equal(-1, copy.PopRequestor(ref man, ref seq));
            Assert.Equal((MAN_TYPE)1, man);
            Assert.Equal(10u, seq);
            // On an empty stack both peeks return defaults: NONE and 0.
            Assert.Equal(MAN_TYPE.NONE, copy.PeekLastManType());
            Assert.Equal(0u, copy.PeekLastSeqID());
        }

        [Fact]
        public void CopyDataKeepsTheTargetsUIDs()
        {
            // The source UIDs are 1 and 2 and the target's are 7 and 8; after CopyData the data
            // fields come from the source but the target's UIDs stay 7 and 8.
            Record source = new Record() { m_nUID = 1, m_nParentUID = 2, m_nScheduleUID = 3, m_nMotionPostRecTime = 25, m_EventRecFPS = 5, m_nRemovedScheduleUID = 6 };
            Record target = new Record() { m_nUID = 7, m_nParentUID = 8 };
            target.CopyData(source);
            Assert.Equal(3u, target.m_nScheduleUID);
            Assert.Equal(25u, target.m_nMotionPostRecTime);
            Assert.Equal(5, target.m_EventRecFPS);
            Assert.Equal(6u, target.m_nRemovedScheduleUID);
            Assert.Equal(7u, target.m_nUID);
            Assert.Equal(8u, target.m_nParentUID);

            Archive archive = new Archive() { m_nUID = 9 };
            // Archive follows the same rule: the disk is copied and UID 9 is kept.
            archive.CopyData(new Archive() { m_nUID = 1, m_ArchiveDisk = (DRIVE_INDEX)2 });
            Assert.Equal((DRIVE_INDEX)2, archive.m_ArchiveDisk);
            Assert.Equal(9u, archive.m_nUID);
        }

        [Fact]
        public void ServerAndPtzCtrlSurviveSerialization()
        {
            StorageServer server = new StorageServer();
            server.m_NetworkInfo.m_nStorageControlPort = 4520;
            server.m_lstDiskInfo.Add(new DiskInfo() { m_strName = "D:" });
            StorageServer serverBack = RoundTrip(server);
            // The name, the type and the 512-entry array come from the constructor, and they must
            // survive serialization unchanged.
            Assert.Equal(UNIT_TYPE.STORAGE_SERVER, serverBack.m_nType);
            Assert.Equal("Recording Server", serverBack.m_strName);
            Assert.Equal(4520, serverBack.m_NetworkInfo.m_nStorageControlPort);
            Assert.Equal("D:", serverBack.m_lstDiskInfo[0].m_strName);
            Assert.Equal(512, serverBack.m_arrActivatedCamUID.Length);

            PtzCtrl ptz = new PtzCtrl();
            ptz.m_lstItem.Add(new PtzCtrl.ListItem() { m_nIndex = 3, m_strName = "Gate" });
            PtzCtrl ptzBack = RoundTrip(ptz);
            Assert.Equal(3u, ptzBack.m_lstItem[0].m_nIndex);
            Assert.Equal("Gate", ptzBack.m_lstItem[0].m_strName);
        }

        private static T RoundTrip<T>(T obj)
        {
            // BinaryFormatter only handles types marked serializable, so this round trip also
            // checks the whole object graph, including its lists and nested items.
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream())
            {
                formatter.Serialize(ms, obj);
                // Rewinds the stream so that Deserialize reads from the first byte that Serialize
                // wrote.
                ms.Position = 0;
                return (T)formatter.Deserialize(ms);
            }
        }
    }
}
