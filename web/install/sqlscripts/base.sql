CREATE TABLE [{prefix}channels] (
	[ChannelId] int IDENTITY (1, 1) NOT NULL,
	[ParentId] int,
	[ChannelCode] nvarchar(50),
	[ChannelName] nvarchar(100),
	[Comment] nvarchar(500),
	[ChannelTemplate] nvarchar(100),
	[ChannelPage] nvarchar(255),
	[OnlyIndex] bit,
	[ImageUrl] nvarchar(255),
	[Display] int,
	[ContentType] int,
	[SortOrder] int,
	[Description] nvarchar(500),
	[KeyWords] nvarchar(255),
	[NavigateUrl] nvarchar(255),
	[Approval] int,
	[PageId] int,
	[ExtendId] int,
	[RemType] nvarchar(100),
	[SortType] nvarchar(100),
	[Extension] nvarchar(20),
	[ContentPath] nvarchar(255),
	[ContentTemplate] nvarchar(100),
	CONSTRAINT [PK_{prefix}channels] PRIMARY KEY ([ChannelId])
)
GO

CREATE TABLE [{prefix}channelParams] (
	[ParamId] int IDENTITY (1, 1) NOT NULL,
	[ChannelId] int,
	[ParamCode] nvarchar(50),
	[ParamValue] nvarchar(2000),
	CONSTRAINT [PK_{prefix}channelParams] PRIMARY KEY ([ParamId])
)
GO

CREATE TABLE [{prefix}childcontent] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[ChannelId] int,
	[ParentId] int,
	[Name] nvarchar(100),
	[Code] nvarchar(50),
	[ContentType] int,
	[Template] nvarchar(100),
	[ContentPath] nvarchar(255),
	[Description] nvarchar(500),
	CONSTRAINT [PK_{prefix}childcontent] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}attachments] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[UserId] int,
	[OwnerId] int,
	[FileName] nvarchar(255),
	[FilePath] nvarchar(255),
	[Description] nvarchar(500),
	[CreateDate] datetime,
	[DvCount] int,
	CONSTRAINT [PK_{prefix}attachments] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}comments] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[ContentId] uniqueidentifier,
	[ParentId] int,
	[UserId] int,
	[State] int,
	[UserName] nvarchar(50),
	[UserIP] nvarchar(50),
	[Dateline] datetime,
	[EmoticonId] int,
	[Subject] nvarchar(255),
	[Content] ntext,
	[ContentType] nvarchar(50),
	[Poll] nvarchar(255),
	[CommentType] int,
	[GroupId] int,
	[RefId] int,
	CONSTRAINT [PK_{prefix}comments] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}specials] (
	[SpecialId] int IDENTITY (1, 1) NOT NULL,
	[ParentId] int,
	[ChannelId] int,
	[SpecialCode] nvarchar(50),
	[SpecialName] nvarchar(100),
	[Description] nvarchar(500),
	[SpecialTemplate] nvarchar(100),
	[ImageUrl] nvarchar(255),
	[Display] int,
	[SortOrder] int,
	[NavigateUrl] nvarchar(255),
	[KeyWords] nvarchar(255),
	[SpecialPage] nvarchar(255),
	CONSTRAINT [PK_{prefix}specials] PRIMARY KEY ([SpecialId])
)
GO

CREATE TABLE [{prefix}specialIndexs] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[SpecialId] int,
	[ContentId] uniqueidentifier,
	[Subject] nvarchar(255),
	[PageUrl] nvarchar(255),
	[Dateline] datetime,
	[Description] nvarchar(1000),
	[State] int,
	[ContentType] nvarchar(50),
	CONSTRAINT [PK_{prefix}specialIndexs] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}Relate] (
	[ContentId] uniqueidentifier NOT NULL,
	[RelateId] uniqueidentifier NOT NULL,
	CONSTRAINT [PK_{prefix}Relate] PRIMARY KEY ([ContentId], [RelateId])
)
GO

CREATE TABLE [{prefix}sidepages] (
	[PageId] int IDENTITY (1, 1) NOT NULL,
	[Name] nvarchar(100),
	[Template] nvarchar(100),
	[FileName] nvarchar(255),
	[Description] nvarchar(500),
	[ContentType] int,
	[ContentId] uniqueidentifier,
	[ParamType] int,
	[Param] nvarchar(255),
	CONSTRAINT [PK_{prefix}sidepages] PRIMARY KEY ([PageId])
)
GO

CREATE TABLE [{prefix}template] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[ThemeId] int,
	[Name] nvarchar(100),
	[FileName] nvarchar(255),
	[StaticPage] nvarchar(255),
	[Description] nvarchar(500),
	[CreateDate] datetime,
	[ModifyDate] datetime,
	[Content] ntext,
	CONSTRAINT [PK_{prefix}template] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}ShortcutMenu] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[UserId] int,
	[Caption] nvarchar(100),
	[Url] nvarchar(255),
	[SortOrder] int,
	CONSTRAINT [PK_{prefix}ShortcutMenu] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}searchindexs] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[Word] nvarchar(50),
	[ContentId] uniqueidentifier,
	[Subject] nvarchar(255),
	[Description] nvarchar(1000),
	[Author] nvarchar(50),
	[Dateline] datetime,
	[ChannelId] int,
	[Type] int,
	[PageUrl] nvarchar(255),
	[Weight] float,
	[Hits] int,
	CONSTRAINT [PK_{prefix}searchindexs] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}searchIgnoreWords] (
	[Word] nvarchar(50) NOT NULL,
	CONSTRAINT [PK_{prefix}searchIgnoreWords] PRIMARY KEY ([Word])
)
GO

CREATE TABLE [{prefix}ContentTag] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[Word] nvarchar(50),
	[Weight] int,
	[Hits] int,
	CONSTRAINT [PK_{prefix}ContentTag] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}contentstate] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[ContentId] uniqueidentifier,
	[ContentType] nvarchar(50),
	[Subject] nvarchar(255),
	[StartTime] datetime,
	[Hours] int,
	[StateType] int,
	CONSTRAINT [PK_{prefix}contentstate] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}ContentVisit] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[ContentId] uniqueidentifier,
	[IpAddress] nvarchar(50),
	[Refurl] nvarchar(255),
	[Visitdate] datetime,
	[Userflag] nvarchar(100),
	CONSTRAINT [PK_{prefix}ContentVisit] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}notice] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[Subject] nvarchar(255),
	[Color] nvarchar(50),
	[BeginDate] datetime,
	[EndDate] datetime,
	[Body] ntext,
	[GroupId] int,
	[UserId] int,
	[UserName] nvarchar(50),
	[CreateDate] datetime,
	CONSTRAINT [PK_{prefix}notice] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}Statistics] (
	[createddate] datetime NOT NULL,
	[TotalOnlines] int,
	[TotalUsers] int,
	[TotaContents] int,
	[LastRegister] nvarchar(50),
	CONSTRAINT [PK_{prefix}Statistics] PRIMARY KEY ([createddate])
)
GO

CREATE TABLE [{prefix}usergroup] (
	[GroupId] int IDENTITY (1, 1) NOT NULL,
	[GroupName] nvarchar(50),
	[Description] nvarchar(255),
	[GroupType] int,
	CONSTRAINT [PK_{prefix}usergroup] PRIMARY KEY ([GroupId])
)
GO

CREATE TABLE [{prefix}RolesInUserGroup] (
	[groupid] int NOT NULL,
	[roleid] int NOT NULL,
	CONSTRAINT [PK_{prefix}RolesInUserGroup] PRIMARY KEY ([groupid], [roleid])
)
GO

CREATE TABLE [{prefix}userscore] (
	[UserId] int NOT NULL,
	[Extend1] int,
	[Extend2] int,
	[Extend3] int,
	[Extend4] int,
	[Extend5] int,
	[Extend6] int,
	[Extend7] int,
	[Extend8] int,
	CONSTRAINT [PK_{prefix}userscore] PRIMARY KEY ([UserId])
)
GO

CREATE TABLE [{prefix}scorerecord] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[UserId] int,
	[RecordDate] datetime,
	[Name] nvarchar(50),
	[ScoreAction] int,
	[ScoreValue] money,
	[Comment] nvarchar(255),
	CONSTRAINT [PK_{prefix}scorerecord] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}Appflow] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[Name] nvarchar(100),
	[Roles] nvarchar(255),
	CONSTRAINT [PK_{prefix}Appflow] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}AppflowData] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[CreateTime] datetime,
	[UserId] int,
	[ContentId] uniqueidentifier,
	[ContentType] nvarchar(50),
	[Approved] bit,
	[Comments] nvarchar(1000),
	CONSTRAINT [PK_{prefix}AppflowData] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}AppflowInstance] (
	[ContentId] uniqueidentifier NOT NULL,
	[ContentType] nvarchar(50),
	[FlowId] int,
	[Lasttime] datetime,
	[RoleId] int,
	CONSTRAINT [PK_{prefix}AppflowInstance] PRIMARY KEY ([ContentId])
)
GO

CREATE TABLE [{prefix}Emsg] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[Priority] int,
	[Entime] datetime,
	[Sendtime] nvarchar(50),
	[Subject] nvarchar(255),
	[Body] ntext,
	[Email] nvarchar(100),
	[Mob] nvarchar(50),
	[Sent] bit,
	CONSTRAINT [PK_{prefix}Emsg] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}PayLog] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[OrderId] int,
	[PayType] int,
	[Amount] money,
	[Paid] bit,
	CONSTRAINT [PK_{prefix}PayLog] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}VouchCode] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[OwnerId] uniqueidentifier,
	[Subject] nvarchar(255),
	[Skey] nvarchar(50),
	[Password] nvarchar(50),
	[OrderId] int,
	[UserId] int,
	[Exptime] datetime,
	[Usedtime] nvarchar(50),
	[Sended] bit,
	[ById] int,
	CONSTRAINT [PK_{prefix}VouchCode] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}EnumType] (
	[ID] int IDENTITY (1, 1) NOT NULL,
	[Code] nvarchar(50) NOT NULL,
	[Name] nvarchar(100),
	[HasChild] bit,
	[Access] bit,
	[Description] nvarchar(255),
	CONSTRAINT [PK_{prefix}EnumType] PRIMARY KEY ([Code])
)
GO

CREATE TABLE [{prefix}EnumItem] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[Code] nvarchar(100),
	[ParentId] int,
	[EnumType] nvarchar(50),
	CONSTRAINT [PK_{prefix}EnumItem] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}ExtendField] (
	[ExtendId] int IDENTITY (1, 1) NOT NULL,
	[DataType] int,
	[FieldName] nvarchar(50),
	[ExtendName] nvarchar(100),
	[InputType] nvarchar(50),
	[InputParam] nvarchar(1000),
	[InputStyle] nvarchar(255),
	CONSTRAINT [PK_{prefix}ExtendField] PRIMARY KEY ([ExtendId])
)
GO

CREATE TABLE [{prefix}Extenddata] (
	[OwnerId] int NOT NULL,
	[OwnerType] int NOT NULL,
	[DataType] int NOT NULL,
	CONSTRAINT [PK_{prefix}Extenddata] PRIMARY KEY ([OwnerId], [OwnerType], [DataType])
)
GO

CREATE TABLE [{prefix}users] (
	[UserId] int IDENTITY (1, 1) NOT NULL,
	[UserName] nvarchar(50),
	[NickName] nvarchar(50),
	[Password] nvarchar(50),
	[Email] nvarchar(100),
	[PasswordQuestion] nvarchar(100),
	[PasswordAnswer] nvarchar(100),
	[CreationDate] datetime,
	[CreationIP] nvarchar(50),
	[LastLoginDate] datetime,
	[LastloginIP] nvarchar(50),
	[GroupId] int,
	[UserType] int,
	[State] int,
	CONSTRAINT [PK_{prefix}users] PRIMARY KEY ([UserId])
)
GO

CREATE TABLE [{prefix}roles] (
	[RoleId] int IDENTITY (1, 1) NOT NULL,
	[RoleName] nvarchar(50),
	[Description] nvarchar(255),
	CONSTRAINT [PK_{prefix}roles] PRIMARY KEY ([RoleId])
)
GO

CREATE TABLE [{prefix}usersinroles] (
	[userid] int NOT NULL,
	[roleid] int NOT NULL,
	CONSTRAINT [PK_{prefix}usersinroles] PRIMARY KEY ([userid], [roleid])
)
GO

CREATE TABLE [{prefix}permissions] (
	[id] int NOT NULL,
	[roleid] int NOT NULL,
	[allowstring] nvarchar(1000),
	CONSTRAINT [PK_{prefix}permissions] PRIMARY KEY ([id], [roleid])
)
GO

CREATE TABLE [{prefix}passwordverify] (
	[VerifyStr] nvarchar(50) NOT NULL,
	[UserId] int,
	[CreateDate] datetime,
	[Request] int,
	CONSTRAINT [PK_{prefix}passwordverify] PRIMARY KEY ([VerifyStr])
)
GO

CREATE TABLE [{prefix}UserCapital] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[UserId] int,
	[Amount] money,
	[BusinesType] int,
	[AppId] int,
	[BsTime] datetime,
	[Description] nvarchar(255),
	[Balance] money,
	CONSTRAINT [PK_{prefix}UserCapital] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}AppSoft] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[Code] nvarchar(100),
	CONSTRAINT [PK_{prefix}AppSoft] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}article] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[ContentId] uniqueidentifier NOT NULL,
	[ParentId] uniqueidentifier,
	[ChildId] int,
	[UserId] int,
	[AdminId] int,
	[UserName] nvarchar(50),
	[UserIP] nvarchar(50),
	[Dateline] datetime,
	[Tags] nvarchar(255),
	[Subject] nvarchar(255),
	[PageUrl] nvarchar(255),
	[Color] nvarchar(50),
	[Recommends] nvarchar(255),
	[SortOrder] int,
	[Allowreply] bit,
	[TotalReply] int,
	[TotalView] int,
	[TotalPoll] int,
	[State] int,
	[ApprovedBy] nvarchar(50),
	[ChannelId] int,
	[SortId] int,
	[TitleStyle] int,
	[Poll] nvarchar(255),
	[AutoDescription] bit,
	[Description] nvarchar(1000),
	[PageSize] int,
	[PageIndex] int,
	[Body] ntext,
	[TitleImage] nvarchar(255),
	[Subhead] nvarchar(255),
	[Shorttitle] nvarchar(100),
	[Attachfiles] nvarchar(500),
	[Source] nvarchar(100),
	[Author] nvarchar(50),
	[HasImage] bit,
	[ThumbnailIndexOfImages] int,
	[ThumbnailWidth] float,
	[ThumbnailHeight] float,
	[AutoPaging] bit,
	[PageLength] int,
	[UploadImageInHtml] bit,
	[SrcPrefix] nvarchar(255),
	CONSTRAINT [PK_{prefix}article] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}picture] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[ContentId] uniqueidentifier NOT NULL,
	[ParentId] uniqueidentifier,
	[ChildId] int,
	[UserId] int,
	[AdminId] int,
	[UserName] nvarchar(50),
	[UserIP] nvarchar(50),
	[Dateline] datetime,
	[Tags] nvarchar(255),
	[Subject] nvarchar(255),
	[PageUrl] nvarchar(255),
	[Color] nvarchar(50),
	[Recommends] nvarchar(255),
	[SortOrder] int,
	[Allowreply] bit,
	[TotalReply] int,
	[TotalView] int,
	[TotalPoll] int,
	[State] int,
	[ApprovedBy] nvarchar(50),
	[ChannelId] int,
	[SortId] int,
	[TitleStyle] int,
	[Poll] nvarchar(255),
	[AutoDescription] bit,
	[Description] nvarchar(1000),
	[PageSize] int,
	[PageIndex] int,
	[TitleImage] nvarchar(255),
	[Images] nvarchar(2000),
	[ThumbnailIndexOfImages] int,
	CONSTRAINT [PK_{prefix}picture] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}product] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[ContentId] uniqueidentifier NOT NULL,
	[ParentId] uniqueidentifier,
	[ChildId] int,
	[UserId] int,
	[AdminId] int,
	[UserName] nvarchar(50),
	[UserIP] nvarchar(50),
	[Dateline] datetime,
	[Tags] nvarchar(255),
	[Subject] nvarchar(255),
	[PageUrl] nvarchar(255),
	[Color] nvarchar(50),
	[Recommends] nvarchar(255),
	[SortOrder] int,
	[Allowreply] bit,
	[TotalReply] int,
	[TotalView] int,
	[TotalPoll] int,
	[State] int,
	[ApprovedBy] nvarchar(50),
	[ChannelId] int,
	[SortId] int,
	[TitleStyle] int,
	[Poll] nvarchar(255),
	[AutoDescription] bit,
	[Description] nvarchar(1000),
	[PageSize] int,
	[PageIndex] int,
	[Price] money,
	[Images] nvarchar(2000),
	[Weight] money,
	[Thumbnail] int,
	[Unit] nvarchar(20),
	[Body] ntext,
	[UploadImageInHtml] bit,
	[SrcPrefix] nvarchar(255),
	CONSTRAINT [PK_{prefix}product] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}classified] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[ContentId] uniqueidentifier NOT NULL,
	[ParentId] uniqueidentifier,
	[ChildId] int,
	[UserId] int,
	[AdminId] int,
	[UserName] nvarchar(50),
	[UserIP] nvarchar(50),
	[Dateline] datetime,
	[Tags] nvarchar(255),
	[Subject] nvarchar(255),
	[PageUrl] nvarchar(255),
	[Color] nvarchar(50),
	[Recommends] nvarchar(255),
	[SortOrder] int,
	[Allowreply] bit,
	[TotalReply] int,
	[TotalView] int,
	[TotalPoll] int,
	[State] int,
	[ApprovedBy] nvarchar(50),
	[ChannelId] int,
	[SortId] int,
	[TitleStyle] int,
	[Poll] nvarchar(255),
	[AutoDescription] bit,
	[Description] nvarchar(1000),
	[PageSize] int,
	[PageIndex] int,
	[Body] ntext,
	[Region] int,
	[ValidityDate] datetime,
	[Name] nvarchar(50),
	[Contact] nvarchar(100),
	[Tel] nvarchar(50),
	CONSTRAINT [PK_{prefix}classified] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}ask] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[ContentId] uniqueidentifier NOT NULL,
	[ParentId] uniqueidentifier,
	[ChildId] int,
	[UserId] int,
	[AdminId] int,
	[UserName] nvarchar(50),
	[UserIP] nvarchar(50),
	[Dateline] datetime,
	[Tags] nvarchar(255),
	[Subject] nvarchar(255),
	[PageUrl] nvarchar(255),
	[Color] nvarchar(50),
	[Recommends] nvarchar(255),
	[SortOrder] int,
	[Allowreply] bit,
	[TotalReply] int,
	[TotalView] int,
	[TotalPoll] int,
	[State] int,
	[ApprovedBy] nvarchar(50),
	[ChannelId] int,
	[SortId] int,
	[TitleStyle] int,
	[Poll] nvarchar(255),
	[AutoDescription] bit,
	[Description] nvarchar(1000),
	[PageSize] int,
	[PageIndex] int,
	[TypeId] int,
	[OwnerId] uniqueidentifier,
	[Reward] int,
	[Status] int,
	[AnswerId] int,
	[Body] ntext,
	CONSTRAINT [PK_{prefix}ask] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}vote] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[ContentId] uniqueidentifier NOT NULL,
	[ParentId] uniqueidentifier,
	[ChildId] int,
	[UserId] int,
	[AdminId] int,
	[UserName] nvarchar(50),
	[UserIP] nvarchar(50),
	[Dateline] datetime,
	[Tags] nvarchar(255),
	[Subject] nvarchar(255),
	[PageUrl] nvarchar(255),
	[Color] nvarchar(50),
	[Recommends] nvarchar(255),
	[SortOrder] int,
	[Allowreply] bit,
	[TotalReply] int,
	[TotalView] int,
	[TotalPoll] int,
	[State] int,
	[ApprovedBy] nvarchar(50),
	[ChannelId] int,
	[SortId] int,
	[TitleStyle] int,
	[Poll] nvarchar(255),
	[AutoDescription] bit,
	[Description] nvarchar(1000),
	[PageSize] int,
	[PageIndex] int,
	[Options] nvarchar(2000),
	[Results] nvarchar(2000),
	[EndDate] datetime,
	[Mode] int,
	[TotalVote] int,
	CONSTRAINT [PK_{prefix}vote] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}answer] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[ContentId] uniqueidentifier NOT NULL,
	[ParentId] uniqueidentifier,
	[ChildId] int,
	[UserId] int,
	[AdminId] int,
	[UserName] nvarchar(50),
	[UserIP] nvarchar(50),
	[Dateline] datetime,
	[Tags] nvarchar(255),
	[Subject] nvarchar(255),
	[PageUrl] nvarchar(255),
	[Color] nvarchar(50),
	[Recommends] nvarchar(255),
	[SortOrder] int,
	[Allowreply] bit,
	[TotalReply] int,
	[TotalView] int,
	[TotalPoll] int,
	[State] int,
	[ApprovedBy] nvarchar(50),
	[ChannelId] int,
	[SortId] int,
	[TitleStyle] int,
	[Poll] nvarchar(255),
	[AutoDescription] bit,
	[Description] nvarchar(1000),
	[PageSize] int,
	[PageIndex] int,
	[Body] ntext,
	CONSTRAINT [PK_{prefix}answer] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}ads] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[Name] nvarchar(100),
	[Description] nvarchar(500),
	[GroupId] int,
	[Height] nvarchar(20),
	[Width] nvarchar(20),
	[Content] ntext,
	[NavigateUrl] nvarchar(255),
	[Enable] bit,
	CONSTRAINT [PK_{prefix}ads] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}links] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[Title] nvarchar(100),
	[Url] nvarchar(255),
	[ImageUrl] nvarchar(255),
	[Description] nvarchar(500),
	[GroupId] int,
	[SortOrder] int,
	[Traffic] int,
	[Enable] bit,
	CONSTRAINT [PK_{prefix}links] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}messages] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[Name] nvarchar(50),
	[Sex] bit,
	[Email] nvarchar(100),
	[Contact] nvarchar(100),
	[Subject] nvarchar(255),
	[Content] ntext,
	[Display] bit,
	[UserId] int,
	[CreateDate] datetime,
	[IPAddress] nvarchar(50),
	[GroupId] int,
	[Reply] ntext,
	[TotalView] int,
	[State] int,
	[Fields] ntext,
	CONSTRAINT [PK_{prefix}messages] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}collects] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[Name] nvarchar(100),
	[ChannelIds] nvarchar(255),
	[Listing] ntext,
	[Pattern] ntext,
	[ContentPatterns] ntext,
	[Clear] ntext,
	[Source] nvarchar(500),
	[ReplaceType] int,
	[ContentType] int,
	[Comment] nvarchar(500),
	[Fields] ntext,
	CONSTRAINT [PK_{prefix}collects] PRIMARY KEY ([Id])
)
GO

INSERT INTO [{prefix}usergroup] ([GroupName], [Description], [GroupType]) VALUES (N'管理员', N'网站管理员', 0)
INSERT INTO [{prefix}usergroup] ([GroupName], [Description], [GroupType]) VALUES (N'注册用户', N'注册的会员', 1)
INSERT INTO [{prefix}usergroup] ([GroupName], [Description], [GroupType]) VALUES (N'匿名用户', N'未登录的访客', 2)
GO

INSERT INTO [{prefix}roles] ([RoleName], [Description]) VALUES (N'Administrator', N'系统管理员')
INSERT INTO [{prefix}roles] ([RoleName], [Description]) VALUES (N'Editor', N'编辑')
INSERT INTO [{prefix}roles] ([RoleName], [Description]) VALUES (N'Member', N'会员')
GO

INSERT INTO [{prefix}RolesInUserGroup] ([groupid], [roleid]) VALUES (1, 1)
INSERT INTO [{prefix}RolesInUserGroup] ([groupid], [roleid]) VALUES (2, 3)
GO

INSERT INTO [{prefix}usersinroles] ([userid], [roleid]) VALUES (1, 1)
GO

INSERT INTO [{prefix}permissions] ([id], [roleid], [allowstring]) VALUES (9001, 1, N'|1|2|3|')
INSERT INTO [{prefix}permissions] ([id], [roleid], [allowstring]) VALUES (9002, 1, N'|1|2|3|')
INSERT INTO [{prefix}permissions] ([id], [roleid], [allowstring]) VALUES (9003, 1, N'|1|2|')
INSERT INTO [{prefix}permissions] ([id], [roleid], [allowstring]) VALUES (9004, 1, N'|1|2|')
INSERT INTO [{prefix}permissions] ([id], [roleid], [allowstring]) VALUES (9005, 1, N'|1|')
INSERT INTO [{prefix}permissions] ([id], [roleid], [allowstring]) VALUES (6001, 1, N'|1|2|3|4|')
GO

INSERT INTO [{prefix}EnumType] ([Code], [Name], [HasChild], [Access], [Description]) VALUES (N'theme', N'模板主题', 1, 0, N'')
INSERT INTO [{prefix}EnumType] ([Code], [Name], [HasChild], [Access], [Description]) VALUES (N'recom', N'推荐位置', 0, 0, N'')
INSERT INTO [{prefix}EnumType] ([Code], [Name], [HasChild], [Access], [Description]) VALUES (N'commenttype', N'评论类型', 0, 0, N'')
INSERT INTO [{prefix}EnumType] ([Code], [Name], [HasChild], [Access], [Description]) VALUES (N'adgroup', N'广告位置', 0, 0, N'')
INSERT INTO [{prefix}EnumType] ([Code], [Name], [HasChild], [Access], [Description]) VALUES (N'linkgroup', N'链接分组', 0, 0, N'')
INSERT INTO [{prefix}EnumType] ([Code], [Name], [HasChild], [Access], [Description]) VALUES (N'msggroup', N'留言分组', 0, 0, N'')
INSERT INTO [{prefix}EnumType] ([Code], [Name], [HasChild], [Access], [Description]) VALUES (N'property', N'扩展模型', 0, 0, N'')
GO

INSERT INTO [{prefix}EnumItem] ([Code], [ParentId], [EnumType]) VALUES (N'default', -1, N'theme')
INSERT INTO [{prefix}EnumItem] ([Code], [ParentId], [EnumType]) VALUES (N'头条', -1, N'recom')
INSERT INTO [{prefix}EnumItem] ([Code], [ParentId], [EnumType]) VALUES (N'推荐', -1, N'recom')
GO

CREATE TABLE [cms_Channels] (
	[ChannelId] int IDENTITY (1, 1) NOT NULL,
	[ParentId] int,
	[ChannelCode] nvarchar(255),
	[ChannelName] nvarchar(255),
	[Description] nvarchar(4000),
	[ChannelTemplate] nvarchar(255),
	[ChannelPage] nvarchar(255),
	[PageCount] int,
	[ImageUrl] nvarchar(255),
	[Display] int,
	[ContentType] int,
	[SortOrder] int,
	[ChannelMetaDescription] nvarchar(255),
	[ChannelMetaKeyWord] nvarchar(255),
	[NavigateUrl] nvarchar(255),
	[Extension] nvarchar(255),
	[ContentPath] nvarchar(255),
	[ContentTemplate] nvarchar(255),
	CONSTRAINT [PK_cms_Channels] PRIMARY KEY ([ChannelId])
)
GO

CREATE TABLE [cms_ChannelParams] (
	[ParamId] int IDENTITY (1, 1) NOT NULL,
	[ChannelId] int,
	[ParamCode] nvarchar(255),
	[ParamValue] nvarchar(4000),
	CONSTRAINT [PK_cms_ChannelParams] PRIMARY KEY ([ParamId])
)
GO

CREATE TABLE [cms_Specials] (
	[SpecialId] int IDENTITY (1, 1) NOT NULL,
	[ChannelId] int,
	[SpecialCode] nvarchar(255),
	[SpecialName] nvarchar(255),
	[Description] nvarchar(4000),
	[SpecialTemplate] nvarchar(255),
	[SpecialPage] nvarchar(255),
	[ImageUrl] nvarchar(255),
	[Display] int,
	[SortOrder] int,
	[NavigateUrl] nvarchar(255),
	[parentid] int,
	CONSTRAINT [PK_cms_Specials] PRIMARY KEY ([SpecialId])
)
GO

CREATE TABLE [cms_Sidepages] (
	[PageID] int IDENTITY (1, 1) NOT NULL,
	[Name] nvarchar(255),
	[Single] bit,
	[Content] nvarchar(4000),
	[Template] nvarchar(255),
	[FilePath] nvarchar(255),
	[Description] nvarchar(4000),
	CONSTRAINT [PK_cms_Sidepages] PRIMARY KEY ([PageID])
)
GO

CREATE TABLE [cms_Template] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[ThemeId] int,
	[SortId] int,
	[Name] nvarchar(255),
	[FileName] nvarchar(255),
	[StaticPage] nvarchar(255),
	[Description] nvarchar(4000),
	[CreateDate] datetime,
	[ModifyDate] datetime,
	[Content] nvarchar(4000),
	CONSTRAINT [PK_cms_Template] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [cms_ShortcutMenu] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[UserId] int,
	[Caption] nvarchar(255),
	[Url] nvarchar(255),
	[SortOrder] int,
	CONSTRAINT [PK_cms_ShortcutMenu] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [cms_comments] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[ContentId] uniqueidentifier,
	[ParentId] int,
	[UserId] int,
	[UserName] nvarchar(255),
	[UserIP] nvarchar(255),
	[Dateline] datetime,
	[EmoticonId] int,
	[Subject] nvarchar(255),
	[Content] nvarchar(4000),
	[ContentType] nvarchar(255),
	[commenttype] int,
	[groupid] int,
	[state] int,
	CONSTRAINT [PK_cms_comments] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [cms_records] (
	[RecordId] int IDENTITY (1, 1) NOT NULL,
	[KeyWord] nvarchar(255),
	[HotOrder] int,
	[Type] int,
	CONSTRAINT [PK_cms_records] PRIMARY KEY ([RecordId])
)
GO

CREATE TABLE [cms_fields] (
	[AttributeId] int IDENTITY (1, 1) NOT NULL,
	[SortId] int,
	[AttributeField] nvarchar(255),
	[AttributeName] nvarchar(255),
	[InputType] int,
	[SelectType] nvarchar(255),
	CONSTRAINT [PK_cms_fields] PRIMARY KEY ([AttributeId])
)
GO

CREATE TABLE [cms_enumerations] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[Code] nvarchar(255),
	[Text] nvarchar(255),
	[Parent] int,
	[EnumType] nvarchar(255),
	[System] bit,
	CONSTRAINT [PK_cms_enumerations] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [cms_enumtypes] (
	[Code] nvarchar(255) NOT NULL,
	[Name] nvarchar(255),
	[Description] nvarchar(4000),
	[System] bit,
	CONSTRAINT [PK_cms_enumtypes] PRIMARY KEY ([Code])
)
GO

CREATE TABLE [cms_Smilies] (
	[SmileyID] int IDENTITY (1, 1) NOT NULL,
	[SmileyCode] nvarchar(255),
	[SmileyUrl] nvarchar(255),
	[SmileyText] nvarchar(255),
	[code] nvarchar(255),
	[filename] nvarchar(255),
	CONSTRAINT [PK_cms_Smilies] PRIMARY KEY ([SmileyID])
)
GO

CREATE TABLE [cms_userscore] (
	[UserId] int NOT NULL,
	[Extend1] money,
	[Extend2] money,
	[Extend3] money,
	[Extend4] money,
	[Extend5] money,
	[Extend6] money,
	[Extend7] money,
	[Extend8] money,
	CONSTRAINT [PK_cms_userscore] PRIMARY KEY ([UserId])
)
GO

CREATE TABLE [cms_scorerecord] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[UserId] int,
	[RecordDate] datetime,
	[Name] nvarchar(255),
	[ScoreAction] int,
	[ScoreValue] money,
	[Comment] nvarchar(4000),
	CONSTRAINT [PK_cms_scorerecord] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [cms_messages] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[UserId] int,
	[FromUserId] int,
	[SortId] int,
	[Subject] nvarchar(255),
	[Body] nvarchar(4000),
	[PostDate] datetime,
	[State] int,
	CONSTRAINT [PK_cms_messages] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [cms_favorites] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[ContentID] uniqueidentifier,
	[UserId] int,
	[CreateDate] datetime,
	[Type] int,
	[Url] nvarchar(255),
	[Subject] nvarchar(255),
	CONSTRAINT [PK_cms_favorites] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [cms_friends] (
	[UserID] int NOT NULL,
	[FriendID] int,
	[GroupID] int,
	CONSTRAINT [PK_cms_friends] PRIMARY KEY ([UserID], [FriendID])
)
GO

CREATE TABLE [cms_searchindexs] (
	[id] int IDENTITY (1, 1) NOT NULL,
	[word] nvarchar(255),
	[contentid] uniqueidentifier,
	[subject] nvarchar(255),
	[description] nvarchar(4000),
	[author] nvarchar(255),
	[dateline] datetime,
	[channelid] int,
	[type] int,
	[pageurl] nvarchar(255),
	[weight] int,
	[hits] int,
	CONSTRAINT [PK_cms_searchindexs] PRIMARY KEY ([id])
)
GO

CREATE TABLE [cms_SearchIgnoreWords] (
	[Word] nvarchar(255) NOT NULL,
	CONSTRAINT [PK_cms_SearchIgnoreWords] PRIMARY KEY ([Word])
)
GO

CREATE TABLE [cms_Statistics] (
	[CreatedDate] nvarchar(50) NOT NULL,
	[TotalOnlines] int,
	[TotalUsers] int,
	[TotaContents] int,
	[LastRegister] varchar(50),
	CONSTRAINT [PK_cms_Statistics] PRIMARY KEY ([CreatedDate])
)
GO

CREATE TABLE [cms_attributes] (
	[contentid] uniqueidentifier NOT NULL,
	[sortId] int,
	CONSTRAINT [PK_cms_attributes] PRIMARY KEY ([contentid])
)
GO

CREATE TABLE [cms_users] (
	[userid] int IDENTITY (1, 1) NOT NULL,
	[username] nvarchar(50),
	[nickname] nvarchar(50),
	[password] nvarchar(255),
	[email] nvarchar(255),
	[passwordquestion] nvarchar(255),
	[passwordanswer] nvarchar(255),
	[creationdate] datetime,
	[creationip] nvarchar(50),
	[LastLoginDate] datetime,
	[LastloginIP] nvarchar(50),
	[LastActivityDate] datetime,
	[groupid] int,
	[usertheme] nvarchar(50),
	[userlanguage] nvarchar(50),
	[state] int,
	[isonline] int,
	[isadmin] int,
	CONSTRAINT [PK_cms_users] PRIMARY KEY ([userid])
)
GO

CREATE TABLE [cms_profile] (
	[UserId] int NOT NULL,
	[AvatarFile] nvarchar(255),
	[District] int,
	[Address] nvarchar(255),
	CONSTRAINT [PK_cms_profile] PRIMARY KEY ([UserId])
)
GO

CREATE TABLE [cms_groups] (
	[GroupId] int IDENTITY (1, 1) NOT NULL,
	[UserId] int,
	[GroupType] int,
	[Name] nvarchar(255),
	CONSTRAINT [PK_cms_groups] PRIMARY KEY ([GroupId])
)
GO

CREATE TABLE [cms_RolesInUserGroup] (
	[groupid] int NOT NULL,
	[roleid] int NOT NULL,
	CONSTRAINT [PK_cms_RolesInUserGroup] PRIMARY KEY ([groupid], [roleid])
)
GO

CREATE TABLE [cms_PasswordVerify] (
	[VerifyStr] nvarchar(255) NOT NULL,
	[UserId] int,
	[CreateDate] datetime,
	[Request] int,
	CONSTRAINT [PK_cms_PasswordVerify] PRIMARY KEY ([VerifyStr])
)
GO

CREATE TABLE [cms_votes] (
	[VoteId] int IDENTITY (1, 1) NOT NULL,
	[Title] nvarchar(255),
	[Content] nvarchar(4000),
	[Result] nvarchar(4000),
	[BeginDate] datetime,
	[EndDate] datetime,
	[CreateDate] datetime,
	[State] int,
	[Mode] int,
	CONSTRAINT [PK_cms_votes] PRIMARY KEY ([VoteId])
)
GO

CREATE TABLE [cms_hotlinks] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[Name] nvarchar(255),
	[Url] nvarchar(255),
	[Description] nvarchar(4000),
	[GroupId] int,
	[OrderSort] int,
	[State] int,
	CONSTRAINT [PK_cms_hotlinks] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [cms_notices] (
	[NoticeId] int IDENTITY (1, 1) NOT NULL,
	[Subject] nvarchar(255),
	[Color] nvarchar(255),
	[BeginDate] datetime,
	[EndDate] datetime,
	[Body] nvarchar(4000),
	[State] int,
	[TotalView] int,
	[UserId] int,
	[UserName] nvarchar(255),
	[CreateDate] datetime,
	CONSTRAINT [PK_cms_notices] PRIMARY KEY ([NoticeId])
)
GO

CREATE TABLE [cms_adverts] (
	[AdvertId] int IDENTITY (1, 1) NOT NULL,
	[Name] nvarchar(255),
	[Description] nvarchar(4000),
	[GroupID] int,
	[Height] nvarchar(255),
	[Width] nvarchar(255),
	[AdType] int,
	[Display] int,
	[FileName] nvarchar(255),
	[Content] nvarchar(4000),
	[NavigateUrl] nvarchar(255),
	[State] int,
	CONSTRAINT [PK_cms_adverts] PRIMARY KEY ([AdvertId])
)
GO

CREATE TABLE [cms_guestbook] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[Name] nvarchar(255),
	[Sex] bit,
	[Email] nvarchar(255),
	[Contact] nvarchar(255),
	[Subject] nvarchar(255),
	[Content] nvarchar(4000),
	[Display] bit,
	[UserId] int,
	[CreateDate] datetime,
	[IPAddress] nvarchar(255),
	[GuestbookType] int,
	[Reply] nvarchar(4000),
	[TotalView] int,
	CONSTRAINT [PK_cms_guestbook] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [cms_brands] (
	[BrandId] int IDENTITY (1, 1) NOT NULL,
	[Description] nvarchar(4000),
	[Name] nvarchar(255),
	[SortId] int,
	[GroupId] int,
	[HomePage] nvarchar(255),
	[Logofile] nvarchar(255),
	[Images] nvarchar(255),
	[ParentId] int,
	[Color] nvarchar(255),
	[Recommends] nvarchar(255),
	[SortOrder] int,
	[PageUrl] nvarchar(255),
	CONSTRAINT [PK_cms_brands] PRIMARY KEY ([BrandId])
)
GO

CREATE TABLE [cms_orders] (
	[OrderId] int IDENTITY (1, 1) NOT NULL,
	[Price] money,
	[State] int,
	[Number] nvarchar(255),
	[UserId] int,
	[ContentId] uniqueidentifier,
	[ProductName] nvarchar(255),
	[ProductCode] nvarchar(255),
	[Quantity] int,
	[CreateDate] datetime,
	[Paydate] datetime,
	[DeliveryDate] datetime,
	[DeliveryCode] nvarchar(255),
	[Properties] nvarchar(4000),
	[Consignee] nvarchar(255),
	[Address] nvarchar(255),
	[Postcode] nvarchar(255),
	[Tel] nvarchar(255),
	[Mob] nvarchar(255),
	[Email] nvarchar(255),
	[Deliverytime] nvarchar(255),
	[Comments] nvarchar(4000),
	[Invoice] nvarchar(255),
	[DeliveryType] int,
	[PaymentType] int,
	CONSTRAINT [PK_cms_orders] PRIMARY KEY ([OrderId])
)
GO

CREATE TABLE [cms_Consignee] (
	[ConsigneeId] int IDENTITY (1, 1) NOT NULL,
	[UserId] int,
	[Name] nvarchar(255),
	[District] int,
	[Address] nvarchar(255),
	[Postcode] nvarchar(255),
	[Tel] nvarchar(255),
	[Mob] nvarchar(255),
	CONSTRAINT [PK_cms_Consignee] PRIMARY KEY ([ConsigneeId])
)
GO

CREATE TABLE [cms_ScoreCache] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[Number] nvarchar(255),
	[UserId] int,
	[ExtendName] nvarchar(255),
	[Name] nvarchar(255),
	[ScoreValue] money,
	CONSTRAINT [PK_cms_ScoreCache] PRIMARY KEY ([Id])
)
GO
