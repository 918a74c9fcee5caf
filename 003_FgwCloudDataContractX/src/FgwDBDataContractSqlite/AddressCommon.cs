/*
 * Declares data-contract classes for address-book data. One pair holds a sync snapshot: a record
 * count plus, for each record, an ID and its creation and last-update dates. Another tree holds
 * address-book settings as one system-info object plus arrays of field and layout entries.
 * System.Runtime.Serialization.Json is imported, and under DataContractJsonSerializer each
 * DataMember maps to a JSON key of the same name, because no Name is given. No member sets
 * IsRequired, so a key missing from the input leaves the default: 0 for int, null for strings and
 * arrays.
 */
using System;
using System.Runtime.Serialization.Json;

namespace FgwDBDataContractSqlite
{
	/// <summary>
	/// 同期
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class FGCCloudCvtSyncData
	{
		/// <summary>
		/// Stored apart from RecUpdateDate; nothing here checks that it equals that array's length.
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public int RecordCount { get; set; }

		[System.Runtime.Serialization.DataMember]
		public FGCCloudCvtSyncRecUpdateDate[] RecUpdateDate { get; set; }
	}
	/// <summary>
	/// 同期した時点のデータごとの更新日
	/// </summary>
	[System.Runtime.Serialization.DataContract]
		public class FGCCloudCvtSyncRecUpdateDate
		{
			[System.Runtime.Serialization.DataMember]
			public int ID { get; set; }

			/// <summary>
			/// Dates are plain strings, so the serializer neither parses nor checks their format;
			/// writer and reader must agree on it.
			/// </summary>
			[System.Runtime.Serialization.DataMember]
			public string RecCreateDate { get; set; }

			[System.Runtime.Serialization.DataMember]
			public string RecLastUpdateDate { get; set; }
		}

	/// <summary>
	/// 宛先系設定情報全体
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class FGCCloudCvtAddressInfo
	{
		//SysInfoタグ
		[System.Runtime.Serialization.DataMember]
		public FGCCloudCvtAddressSysInfo SysInfo { get; set; }

		//FldInfoタグ
		[System.Runtime.Serialization.DataMember]
		public FGCCloudCvtAddressFieldInfo[] FieldInfo { get; set; }

		//LayoutInfoタグ
		[System.Runtime.Serialization.DataMember]
		public FGCCloudCvtAddressLayoutInfo[] LayoutInfo { get; set; }
	}

		/// <summary>
		/// 宛先アプリケーション状態
		/// </summary>
		[System.Runtime.Serialization.DataContract]
	public class FGCCloudCvtAddressSysInfo
		{
			//Digital Signature
			[System.Runtime.Serialization.DataMember]
			public string AppID { get; set; }

			//システムのバージョン関連
			[System.Runtime.Serialization.DataMember]
			public int AddressBookID { get; set; }

			[System.Runtime.Serialization.DataMember]
			public string AddressBookName { get; set; }

			[System.Runtime.Serialization.DataMember]
			public string CreateDate { get; set; }

			[System.Runtime.Serialization.DataMember]
			public string LastUpdateDate { get; set; }

			[System.Runtime.Serialization.DataMember]
			public string LastPrintDate { get; set; }

			/// <summary>
			/// Separate from FGCCloudCvtSyncData.RecordCount; no code here keeps the two equal.
			/// </summary>
			[System.Runtime.Serialization.DataMember]
			public int RecordCount { get; set; }

			[System.Runtime.Serialization.DataMember]
			public int DispIconID { get; set; }

			[System.Runtime.Serialization.DataMember]
			public int SyncID { get; set; }

			[System.Runtime.Serialization.DataMember]
			public string SyncDate { get; set; }

			[System.Runtime.Serialization.DataMember]
			public int UseExtString { get; set; }

			/// <summary>
			/// Int arrays map to JSON arrays. EmitDefaultValue is left at true, so a null array is
			/// still written, as null.
			/// </summary>
			[System.Runtime.Serialization.DataMember]
			public int[] SyncContID { get; set; }

			[System.Runtime.Serialization.DataMember]
			public int[] AddInfo { get; set; }

			[System.Runtime.Serialization.DataMember]
			public int SyncSW { get; set; }

			[System.Runtime.Serialization.DataMember]
			public int LastRecID { get; set; }

			[System.Runtime.Serialization.DataMember]
			public int SRHistory { get; set; }

			[System.Runtime.Serialization.DataMember]
			public int SRHistory2 { get; set; }

			[System.Runtime.Serialization.DataMember]
			public int AWDSP { get; set; }

			[System.Runtime.Serialization.DataMember]
			public int CardTypeIndex { get; set; }

			[System.Runtime.Serialization.DataMember]
			public string TackFileName { get; set; }

			[System.Runtime.Serialization.DataMember]
			public string CardID { get; set; }

			[System.Runtime.Serialization.DataMember]
			public int StdSNDIndex { get; set; }

			[System.Runtime.Serialization.DataMember]
			public int StdSNDHomeOffice { get; set; }

			/// <summary>
			/// SysInfo carries its own value here, apart from the per-field ColumnWidthExtendMm in
			/// FGCCloudCvtAddressFieldInfo.
			/// </summary>
			[System.Runtime.Serialization.DataMember]
			public int NOColumnWidthExtendMm { get; set; }

			[System.Runtime.Serialization.DataMember]
			public int NOPrintWidth { get; set; }
		}

			/// <summary>
			/// '項目情報タグ
			/// </summary>
			[System.Runtime.Serialization.DataContract]
			public class FGCCloudCvtAddressFieldInfo
			{
				//フィールド定義ごとの設定情報
				[System.Runtime.Serialization.DataMember]
				public int FieldID { get; set; }

				[System.Runtime.Serialization.DataMember]
				public int TableID { get; set; }

				[System.Runtime.Serialization.DataMember]
				public string FieldName { get; set; }

				[System.Runtime.Serialization.DataMember]
				public string DispName { get; set; }

				/// <summary>
				/// Display order and print order are separate members, so one field can hold
				/// different positions on screen and in print.
				/// </summary>
				[System.Runtime.Serialization.DataMember]
				public int DispOrder { get; set; }

				[System.Runtime.Serialization.DataMember]
				public int DispWidth { get; set; }

				[System.Runtime.Serialization.DataMember]
				public int PrintOrder { get; set; }

				[System.Runtime.Serialization.DataMember]
				public int PrintWidth { get; set; }

				[System.Runtime.Serialization.DataMember]
				public int Attribute { get; set; }

				/// <summary>
				/// Read per field; the address-book-wide NOColumnWidthExtendMm sits in SysInfo
				/// instead.
				/// </summary>
				[System.Runtime.Serialization.DataMember]
				public int ColumnWidthExtendMm { get; set; }
			}
	}
