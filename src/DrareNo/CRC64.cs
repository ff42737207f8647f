/*
 * Computes a 64-bit table-driven CRC over bytes fed in one or more calls, writing its running
 * value to standard output as it goes. The register starts as all ones at construction or Reset.
 * Each Feed call folds bytes in through the lookup table, most significant bit first. Obtain or
 * GetBytes returns the register XORed with all ones. Feeding a buffer in pieces gives the same
 * result as feeding it whole, since the register is the only state, and Reset must be called
 * before reusing an instance for new data.
 */
namespace DrareNo
{
    using System;

    public class CRC64
    {
        /// <summary>
        /// Running register, held uncomplemented; only Obtain applies the final XOR, and it leaves
        /// this field unchanged.
        /// </summary>
        private ulong crc;

        public CRC64()
        {
            this.Reset();
        }

        public void Reset()
        {
            // All-ones start value; with no data fed, Obtain returns all ones XOR all ones, which
            // is zero.
            this.crc = ulong.MaxValue;
            Console.Out.WriteLine("CRC64: --reset-- {0:X16}", this.crc);
        }

        public void Feed(byte[] data)
        {
            // Null data throws when Length is read; an empty array feeds nothing and leaves the
            // register unchanged.
            this.Feed(data, 0, data.Length);
        }

        public void Feed(byte[] data, int offset)
        {
            // Covers the tail from offset to the end; an offset past Length gives a negative
            // count, and the loop then does nothing.
            this.Feed(data, offset, data.Length - offset);
        }

        /// <summary>
        /// Indexes are not range-checked here, so a span beyond the array throws
        /// IndexOutOfRangeException partway through, after earlier bytes have already changed the
        /// register.
        /// </summary>
        public void Feed(byte[] data, int offset, int length)
        {
            // Bytes are walked in blocks of 80 so the register is logged once per block; for
            // length 200 the blocks start at 0, 80 and 160, the last stops after 40 bytes at k =
            // 200, and three lines are printed. The grouping does not change the result.
            for (int i = 0; i < length; i += 80)
            {
                for (int j = 0; j < 80; j++)
                {
                    int k = (i + j);
                    if (k >= length) break;
                    byte d = data[offset + k];
                    // The register's top byte XORed with the input byte selects the table entry;
                    // right after Reset the top byte is 0xFF, so input 0x12 gives index 0xED.
                    uint tabidx = (((uint)(this.crc >> 56)) ^ d) & 0xFF;
                    // Shifting left by 8 drops the top byte just consumed, and the table entry
                    // supplies its effect on the remaining bits; ulong arithmetic discards the
                    // bits shifted out.
                    this.crc = crc64_table[tabidx] ^ (this.crc << 8);
                }
                Console.Out.WriteLine("CRC64: {0:X16}", this.crc);
            }
        }

        /// <summary>
        /// Complements a copy, so it can be called repeatedly and feeding may continue afterwards
        /// from the same register.
        /// </summary>
        public ulong Obtain()
        {
            ulong result = this.crc;
            result ^= ulong.MaxValue;
            Console.Out.WriteLine("CRC64: --final-- {0:X16}", result);
            return result;
        }

        /// <summary>
        /// Writes the finished value most significant byte first: 0x0102030405060708 becomes 01 02
        /// 03 04 05 06 07 08. It goes through Obtain, so it also prints the final line.
        /// </summary>
        public byte[] GetBytes()
        {
            ulong val = this.Obtain();
            byte[] bytes = new byte[8];
            bytes[7] = (byte)(val & 0xFF);
            bytes[6] = (byte)((val >> 8) & 0xFF);
            bytes[5] = (byte)((val >> 16) & 0xFF);
            bytes[4] = (byte)((val >> 24) & 0xFF);
            bytes[3] = (byte)((val >> 32) & 0xFF);
            bytes[2] = (byte)((val >> 40) & 0xFF);
            bytes[1] = (byte)((val >> 48) & 0xFF);
            bytes[0] = (byte)((val >> 56) & 0xFF);
            return bytes;
        }

        /// <summary>
        /// One 64-bit entry per byte value, indexed 0 to 255 by the byte computed in Feed; being
        /// static, it is shared by all instances.
        /// </summary>
        public static readonly ulong[] crc64_table = new ulong[]
        {
          0x0000000000000000UL, 0x42F0E1EBA9EA3693UL, 0x85E1C3D753D46D26UL,
          0xC711223CFA3E5BB5UL, 0x493366450E42ECDFUL, 0x0BC387AEA7A8DA4CUL,
          0xCCD2A5925D9681F9UL, 0x8E224479F47CB76AUL, 0x9266CC8A1C85D9BEUL,
          0xD0962D61B56FEF2DUL, 0x17870F5D4F51B498UL, 0x5577EEB6E6BB820BUL,
          0xDB55AACF12C73561UL, 0x99A54B24BB2D03F2UL, 0x5EB4691841135847UL,
          0x1C4488F3E8F96ED4UL, 0x663D78FF90E185EFUL, 0x24CD9914390BB37CUL,
          0xE3DCBB28C335E8C9UL, 0xA12C5AC36ADFDE5AUL, 0x2F0E1EBA9EA36930UL,
          0x6DFEFF5137495FA3UL, 0xAAEFDD6DCD770416UL, 0xE81F3C86649D3285UL,
          0xF45BB4758C645C51UL, 0xB6AB559E258E6AC2UL, 0x71BA77A2DFB03177UL,
          0x334A9649765A07E4UL, 0xBD68D2308226B08EUL, 0xFF9833DB2BCC861DUL,
          0x388911E7D1F2DDA8UL, 0x7A79F00C7818EB3BUL, 0xCC7AF1FF21C30BDEUL,
          0x8E8A101488293D4DUL, 0x499B3228721766F8UL, 0x0B6BD3C3DBFD506BUL,
          0x854997BA2F81E701UL, 0xC7B97651866BD192UL, 0x00A8546D7C558A27UL,
          0x4258B586D5BFBCB4UL, 0x5E1C3D753D46D260UL, 0x1CECDC9E94ACE4F3UL,
          0xDBFDFEA26E92BF46UL, 0x990D1F49C77889D5UL, 0x172F5B3033043EBFUL,
          0x55DFBADB9AEE082CUL, 0x92CE98E760D05399UL, 0xD03E790CC93A650AUL,
          0xAA478900B1228E31UL, 0xE8B768EB18C8B8A2UL, 0x2FA64AD7E2F6E317UL,
          0x6D56AB3C4B1CD584UL, 0xE374EF45BF6062EEUL, 0xA1840EAE168A547DUL,
          0x66952C92ECB40FC8UL, 0x2465CD79455E395BUL, 0x3821458AADA7578FUL,
          0x7AD1A461044D611CUL, 0xBDC0865DFE733AA9UL, 0xFF3067B657990C3AUL,
          0x711223CFA3E5BB50UL, 0x33E2C2240A0F8DC3UL, 0xF4F3E018F031D676UL,
          0xB60301F359DBE0E5UL, 0xDA050215EA6C212FUL, 0x98F5E3FE438617BCUL,
          0x5FE4C1C2B9B84C09UL, 0x1D14202910527A9AUL, 0x93366450E42ECDF0UL,
          0xD1C685BB4DC4FB63UL, 0x16D7A787B7FAA0D6UL, 0x5427466C1E109645UL,
          0x4863CE9FF6E9F891UL, 0x0A932F745F03CE02UL, 0xCD820D48A53D95B7UL,
          0x8F72ECA30CD7A324UL, 0x0150A8DAF8AB144EUL, 0x43A04931514122DDUL,
          0x84B16B0DAB7F7968UL, 0xC6418AE602954FFBUL, 0xBC387AEA7A8DA4C0UL,
          0xFEC89B01D3679253UL, 0x39D9B93D2959C9E6UL, 0x7B2958D680B3FF75UL,
          0xF50B1CAF74CF481FUL, 0xB7FBFD44DD257E8CUL, 0x70EADF78271B2539UL,
          0x321A3E938EF113AAUL, 0x2E5EB66066087D7EUL, 0x6CAE578BCFE24BEDUL,
          0xABBF75B735DC1058UL, 0xE94F945C9C3626CBUL, 0x676DD025684A91A1UL,
          0x259D31CEC1A0A732UL, 0xE28C13F23B9EFC87UL, 0xA07CF2199274CA14UL,
          0x167FF3EACBAF2AF1UL, 0x548F120162451C62UL, 0x939E303D987B47D7UL,
          0xD16ED1D631917144UL, 0x5F4C95AFC5EDC62EUL, 0x1DBC74446C07F0BDUL,
          0xDAAD56789639AB08UL, 0x985DB7933FD39D9BUL, 0x84193F60D72AF34FUL,
          0xC6E9DE8B7EC0C5DCUL, 0x01F8FCB784FE9E69UL, 0x43081D5C2D14A8FAUL,
          0xCD2A5925D9681F90UL, 0x8FDAB8CE70822903UL, 0x48CB9AF28ABC72B6UL,
          0x0A3B7B1923564425UL, 0x70428B155B4EAF1EUL, 0x32B26AFEF2A4998DL,
          0xF5A348C2089AC238UL, 0xB753A929A170F4ABUL, 0x3971ED50550C43C1UL,
          0x7B810CBBFCE67552UL, 0xBC902E8706D82EE7UL, 0xFE60CF6CAF321874UL,
          0xE224479F47CB76A0UL, 0xA0D4A674EE214033UL, 0x67C58448141F1B86UL,
          0x253565A3BDF52D15UL, 0xAB1721DA49899A7FUL, 0xE9E7C031E063ACECUL,
          0x2EF6E20D1A5DF759UL, 0x6C0603E6B3B7C1CAUL, 0xF6FAE5C07D3274CDUL,
          0xB40A042BD4D8425EUL, 0x731B26172EE619EBUL, 0x31EBC7FC870C2F78UL,
          0xBFC9838573709812UL, 0xFD39626EDA9AAE81UL, 0x3A28405220A4F534UL,
          0x78D8A1B9894EC3A7UL, 0x649C294A61B7AD73UL, 0x266CC8A1C85D9BE0UL,
          0xE17DEA9D3263C055UL, 0xA38D0B769B89F6C6UL, 0x2DAF4F0F6FF541ACUL,
          0x6F5FAEE4C61F773FUL, 0xA84E8CD83C212C8AUL, 0xEABE6D3395CB1A19UL,
          0x90C79D3FEDD3F122UL, 0xD2377CD44439C7B1UL, 0x15265EE8BE079C04UL,
          0x57D6BF0317EDAA97UL, 0xD9F4FB7AE3911DFDUL, 0x9B041A914A7B2B6EUL,
          0x5C1538ADB04570DBUL, 0x1EE5D94619AF4648UL, 0x02A151B5F156289CUL,
          0x4051B05E58BC1E0FUL, 0x87409262A28245BAUL, 0xC5B073890B687329UL,
          0x4B9237F0FF14C443UL, 0x0962D61B56FEF2D0UL, 0xCE73F427ACC0A965UL,
          0x8C8315CC052A9FF6UL, 0x3A80143F5CF17F13UL, 0x7870F5D4F51B4980UL,
          0xBF61D7E80F251235UL, 0xFD913603A6CF24A6UL, 0x73B3727A52B393CCUL,
          0x31439391FB59A55FUL, 0xF652B1AD0167FEEAUL, 0xB4A25046A88DC879UL,
          0xA8E6D8B54074A6ADUL, 0xEA16395EE99E903EUL, 0x2D071B6213A0CB8BUL,
          0x6FF7FA89BA4AFD18UL, 0xE1D5BEF04E364A72UL, 0xA3255F1BE7DC7CE1UL,
          0x64347D271DE22754UL, 0x26C49CCCB40811C7UL, 0x5CBD6CC0CC10FAFCUL,
          0x1E4D8D2B65FACC6FUL, 0xD95CAF179FC497DAUL, 0x9BAC4EFC362EA149UL,
          0x158E0A85C2521623UL, 0x577EEB6E6BB820B0UL, 0x906FC95291867B05UL,
          0xD29F28B9386C4D96UL, 0xCEDBA04AD0952342UL, 0x8C2B41A1797F15D1UL,
          0x4B3A639D83414E64UL, 0x09CA82762AAB78F7UL, 0x87E8C60FDED7CF9DUL,
          0xC51827E4773DF90EUL, 0x020905D88D03A2BBUL, 0x40F9E43324E99428UL,
          0x2CFFE7D5975E55E2UL, 0x6E0F063E3EB46371UL, 0xA91E2402C48A38C4UL,
          0xEBEEC5E96D600E57UL, 0x65CC8190991CB93DUL, 0x273C607B30F68FAEUL,
          0xE02D4247CAC8D41BUL, 0xA2DDA3AC6322E288UL, 0xBE992B5F8BDB8C5CUL,
          0xFC69CAB42231BACFUL, 0x3B78E888D80FE17AUL, 0x7988096371E5D7E9UL,
          0xF7AA4D1A85996083UL, 0xB55AACF12C735610UL, 0x724B8ECDD64D0DA5UL,
          0x30BB6F267FA73B36UL, 0x4AC29F2A07BFD00DUL, 0x08327EC1AE55E69EUL,
          0xCF235CFD546BBD2BUL, 0x8DD3BD16FD818BB8UL, 0x03F1F96F09FD3CD2UL,
          0x41011884A0170A41UL, 0x86103AB85A2951F4UL, 0xC4E0DB53F3C36767UL,
          0xD8A453A01B3A09B3UL, 0x9A54B24BB2D03F20UL, 0x5D45907748EE6495UL,
          0x1FB5719CE1045206UL, 0x919735E51578E56CUL, 0xD367D40EBC92D3FFUL,
          0x1476F63246AC884AUL, 0x568617D9EF46BED9UL, 0xE085162AB69D5E3CUL,
          0xA275F7C11F7768AFUL, 0x6564D5FDE549331AUL, 0x279434164CA30589UL,
          0xA9B6706FB8DFB2E3UL, 0xEB46918411358470UL, 0x2C57B3B8EB0BDFC5UL,
          0x6EA7525342E1E956UL, 0x72E3DAA0AA188782UL, 0x30133B4B03F2B111UL,
          0xF7021977F9CCEAA4UL, 0xB5F2F89C5026DC37UL, 0x3BD0BCE5A45A6B5DUL,
          0x79205D0E0DB05DCEUL, 0xBE317F32F78E067BUL, 0xFCC19ED95E6430E8UL,
          0x86B86ED5267CDBD3UL, 0xC4488F3E8F96ED40UL, 0x0359AD0275A8B6F5UL,
          0x41A94CE9DC428066UL, 0xCF8B0890283E370CUL, 0x8D7BE97B81D4019FUL,
          0x4A6ACB477BEA5A2AUL, 0x089A2AACD2006CB9UL, 0x14DEA25F3AF9026DUL,
          0x562E43B4931334FEUL, 0x913F6188692D6F4BUL, 0xD3CF8063C0C759D8UL,
          0x5DEDC41A34BBEEB2UL, 0x1F1D25F19D51D821UL, 0xD80C07CD676F8394UL,
          0x9AFCE626CE85B507UL
        };
    }
}
