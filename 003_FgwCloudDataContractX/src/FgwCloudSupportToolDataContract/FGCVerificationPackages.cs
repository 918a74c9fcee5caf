using System.Runtime.Serialization.Json;

namespace FgwCloudSupportToolDataContract
{
	/// <summary>
	/// 認証パッケージリスト
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class FGCVerificationPackages
	{
		// " x :型　 "
		[System.Runtime.Serialization.DataMember]
		public FGCVerificationPackage[] VerificationPackage { get; set; }

		// " @ x :属性　 "
		[System.Runtime.Serialization.DataMember]
		public string formatVersion { get; set; }
	}

			/// <summary>
			/// 認証パッケージ
			/// </summary>
			[System.Runtime.Serialization.DataContract]
		public class FGCVerificationPackage
		{
			// " x :型　 "
			[System.Runtime.Serialization.DataMember]
			public FGCConfigurations Configurations { get; set; }

			// " @ x :属性　 "
			[System.Runtime.Serialization.DataMember]
			public string id { get; set; }

			// " @ x :属性　 "
			[System.Runtime.Serialization.DataMember]
			public string createDate { get; set; }
		}

				/// <summary>
				/// コンフィグ属性
				/// </summary>
				[System.Runtime.Serialization.DataContract]
			public class FGCConfigurationAttribute
			{
				// " @ x :属性　 "
				[System.Runtime.Serialization.DataMember]
				public string productName { get; set; }

				// " @ x :属性　 "
				[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
				public string platform { get; set; }

				// " @ x :属性　 "
				[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
				public string majorVersion { get; set; }

				// " @ x :属性　 "
				[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
				public string minorVersion { get; set; }

				// " @ x :属性　 "
				[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
				public string revision { get; set; }

				// " @ x :属性　 "
				[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
				public string edition { get; set; }

				// " @ x :属性　 "
				[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
				public string extEdition { get; set; }

			}

					/// <summary>
					/// コンフィグリスト
					/// </summary>
					[System.Runtime.Serialization.DataContract]
				public class FGCConfigurations
				{
					// " x :型　 "
					[System.Runtime.Serialization.DataMember]
					public FGCConfiguration[] Configuration { get; set; }

				}

						/// <summary>
						/// コンフィグ
						/// </summary>
							[System.Runtime.Serialization.DataContract]
				public class FGCConfiguration
						{
							// " Name x :型　 "
							[System.Runtime.Serialization.DataMember]
							public FGCConfigurationAttribute ConfigurationAttribute { get; set; }

							// " x :型　 "
							[System.Runtime.Serialization.DataMember]
							public FGCConfigurationItems ConfigurationItems { get; set; }

							// " @ x :属性　 "
							[System.Runtime.Serialization.DataMember]
							public string id { get; set; }

						}

							/// <summary>
							/// コンフィグ項目リスト
							/// </summary>
							[System.Runtime.Serialization.DataContract]
				public class FGCConfigurationItems
							{
								// " x :型　 "
								[System.Runtime.Serialization.DataMember]
								public FGCConfigurationItem[] ConfigurationItem { get; set; }
							}

									/// <summary>
									/// コンフィグ項目
									/// </summary>
							[System.Runtime.Serialization.DataContract]
				public class FGCConfigurationItem
									{
										// " なし x :型　 "
										[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "#Text")]
										public string text;

										// " @ x :属性　 "
										[System.Runtime.Serialization.DataMember]
										public string id { get; set; }

										// " @ x :属性　 "
										[System.Runtime.Serialization.DataMember]
										public string type { get; set; }

										// " @ x :属性　 "
										[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
										public int size { get; set; }

										// " @ x :属性　 "
										[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
										public string version { get; set; }

										// " @ x :属性　 "
										[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
										public string updateDate { get; set; }

										// " @ x :属性　 "
										[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
										public string path { get; set; }

										// " @ x :属性　 "
										[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
										public string name { get; set; }

										// " @ x :属性　 "
										[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
										public string other { get; set; }

									}
									/// <summary>
									/// サーバに問い合わせた結果
									/// </summary>
	[System.Runtime.Serialization.DataContract]
		public class FGCResponseDataFGCheckConfiguration        //最新バージョンのデータだけダウンロードできるAPIの場合のみ
		{
		}
	}
