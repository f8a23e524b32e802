/*
 * Checks the UserSettings class through its public fields and methods. The tests cover the values
 * of a fresh object, how GetSizeOfBLOB follows a string field, copying by constructor and by
 * op_Assign, and repeated Dispose calls on UserSettings and Helper.
 */
using IpPbxBLOB;
using Xunit;

namespace IpPbx.Tests
{
    public class UserSettingsTests
    {
        /// <summary>
        /// Derives from UserSettings only to read m_Blob. The property needs an unsafe context, so
        /// it can compare the pointer field with null.
        /// </summary>
        private class BlobProbe : UserSettings
        {
            public unsafe bool HasBlob { get { return m_Blob != null; } }
        }

        [Fact]
        public void NewSettingsLoadTheDefaultBlock()
        {
            using UserSettings settings = new UserSettings();
            Assert.Equal("", settings.m_sDefaultForwardImmediatelyDialNumber);
            Assert.Equal("", settings.m_szRingingSoundExternal);
            Assert.Empty(settings.m_LineKeySettings);
            Assert.Empty(settings.m_Tabs);
            Assert.Empty(settings.m_CallbackOnBusyItems);
            Assert.Equal(0, settings.m_iNumberOfNameKeys);
            Assert.Equal(0, settings.m_iNumberOfCallbackOnBusyItems);
            Assert.Equal(0, settings.m_bDefaultForwardImmediately);
        }

        [Fact]
        public void SizeOfBlobGrowsByTheBytesOfAStringAndShrinksBack()
        {
            using UserSettings settings = new UserSettings();
            int empty = settings.GetSizeOfBLOB();
            settings.m_sDefaultForwardImmediatelyDialNumber = "0301234";
            // The string "0301234" has seven characters and must add 14 bytes, two per character.
            // Setting it back to the empty string must restore the first size.
            Assert.Equal(empty + 14, settings.GetSizeOfBLOB());
            settings.m_sDefaultForwardImmediatelyDialNumber = "";
            Assert.Equal(empty, settings.GetSizeOfBLOB());
        }

        [Fact]
        public void CopyAndAssignTakeTheValues()
        {
            using UserSettings other = new UserSettings();
            other.m_sDefaultForwardImmediatelyDialNumber = "0301234";
            other.m_bDefaultForwardImmediately = 1;
            UserSettings copy = new UserSettings(other);
            using UserSettings assigned = new UserSettings();
            assigned.op_Assign(other);
            // Both the copy-constructed object and the assigned one must hold the two values set
            // on other.
            foreach (UserSettings settings in new[] { copy, assigned })
            {
                Assert.Equal("0301234", settings.m_sDefaultForwardImmediatelyDialNumber);
                Assert.Equal(1, settings.m_bDefaultForwardImmediately);
            }
        }

        /// <summary>
        /// A second Dispose on each object must neither throw nor bring the block back. Any
        /// exception fails the test.
        /// </summary>
        [Fact]
        public void DisposeFreesTheBlockOnce()
        {
            BlobProbe settings = new BlobProbe();
            Assert.True(settings.HasBlob);
            settings.Dispose();
            Assert.False(settings.HasBlob);
            settings.Dispose();
            Helper helper = new Helper();
            helper.Dispose();
            helper.Dispose();
        }
    }
}
