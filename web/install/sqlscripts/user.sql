CREATE TABLE [{prefix}userProfile] (
	[UserId] int NOT NULL,
	[UserType] int,
	[Region] int,
	[Mob] nvarchar(50),
	[Avatar] nvarchar(255),
	[Profile] nvarchar(1000),
	[Name] nvarchar(50),
	[TotalView] int,
	[Extend1] nvarchar(255),
	[Extend2] nvarchar(255),
	[Extend3] nvarchar(255),
	[Extend4] nvarchar(255),
	[Extend5] nvarchar(255),
	[Extend6] nvarchar(255),
	[Color] nvarchar(50),
	[Recommends] nvarchar(255),
	[State] int,
	[TitleStyle] int,
	[Poll] nvarchar(255),
	[LastDate] datetime,
	[Sex] int,
	[Birthdate] datetime,
	[IdType] int,
	[IdNo] nvarchar(50),
	[Telephone] nvarchar(50),
	[QQ] nvarchar(50),
	CONSTRAINT [PK_{prefix}userProfile] PRIMARY KEY ([UserId])
)
GO

CREATE TABLE [{prefix}enterprise] (
	[UserId] int NOT NULL,
	[UserType] int,
	[Region] int,
	[Mob] nvarchar(50),
	[Avatar] nvarchar(255),
	[Profile] nvarchar(1000),
	[Name] nvarchar(50),
	[TotalView] int,
	[Extend1] nvarchar(255),
	[Extend2] nvarchar(255),
	[Extend3] nvarchar(255),
	[Extend4] nvarchar(255),
	[Extend5] nvarchar(255),
	[Extend6] nvarchar(255),
	[Color] nvarchar(50),
	[Recommends] nvarchar(255),
	[State] int,
	[TitleStyle] int,
	[Poll] nvarchar(255),
	[LastDate] datetime,
	[License] nvarchar(255),
	[FullName] nvarchar(100),
	[Website] nvarchar(255),
	[Lnsize] int,
	[Address] nvarchar(255),
	[Tel] nvarchar(50),
	[Fax] nvarchar(50),
	[Linkman] nvarchar(50),
	[Sex] int,
	[LinkMob] nvarchar(50),
	[Email] nvarchar(100),
	[Industry] int,
	CONSTRAINT [PK_{prefix}enterprise] PRIMARY KEY ([UserId])
)
GO

CREATE TABLE [{prefix}favorite] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[UserId] int,
	[ContentType] int,
	[ContentId] uniqueidentifier,
	[FavDate] datetime,
	[Subject] nvarchar(255),
	[Url] nvarchar(255),
	CONSTRAINT [PK_{prefix}favorite] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}friend] (
	[UserId] int NOT NULL,
	[FriendId] int NOT NULL,
	[GroupId] int,
	CONSTRAINT [PK_{prefix}friend] PRIMARY KEY ([UserId], [FriendId])
)
GO

CREATE TABLE [{prefix}groups] (
	[GroupId] int IDENTITY (1, 1) NOT NULL,
	[UserId] int,
	[Name] nvarchar(50),
	[Description] nvarchar(255),
	[GroupType] int,
	CONSTRAINT [PK_{prefix}groups] PRIMARY KEY ([GroupId])
)
GO

CREATE TABLE [{prefix}board] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[OwnerId] int,
	[UserId] int,
	[UserName] nvarchar(50),
	[Body] ntext,
	[CreateDate] datetime,
	[IPAddress] nvarchar(50),
	[Reply] ntext,
	CONSTRAINT [PK_{prefix}board] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}intent] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[OwnerId] int,
	[UserId] int,
	[UserName] nvarchar(50),
	[Body] ntext,
	[CreateDate] datetime,
	[IPAddress] nvarchar(50),
	[Flag] int,
	[Consignee] nvarchar(50),
	[Address] nvarchar(255),
	[Sex] int,
	[Tel] nvarchar(50),
	[Email] nvarchar(100),
	[Besttime] nvarchar(100),
	[ContentId] uniqueidentifier,
	[ContentType] int,
	[Subject] nvarchar(255),
	[Remark] nvarchar(1000),
	[Fields] ntext,
	CONSTRAINT [PK_{prefix}intent] PRIMARY KEY ([Id])
)
GO

INSERT INTO [{prefix}permissions] ([id], [roleid], [allowstring]) VALUES (2001, 1, N'|4|100|')
GO

CREATE TABLE [{prefix}tagged] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[OwnerId] int,
	[UserId] int,
	[UserName] nvarchar(50),
	[Body] ntext,
	[CreateDate] datetime,
	[IPAddress] nvarchar(50),
	[Grade] int,
	CONSTRAINT [PK_{prefix}tagged] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}pm] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[SendId] int,
	[SendName] nvarchar(50),
	[UserId] int,
	[Pmtype] int,
	[Senddate] datetime,
	[IsRead] bit,
	[Subject] nvarchar(255),
	[Body] ntext,
	CONSTRAINT [PK_{prefix}pm] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}Authorize] (
	[Id] int IDENTITY (1, 1) NOT NULL,
	[TypeId] int,
	[OwnerId] int,
	[UserId] int,
	[TypeCode] nvarchar(50),
	[Rules] nvarchar(1000),
	CONSTRAINT [PK_{prefix}Authorize] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}shop] (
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
	[Images] nvarchar(2000),
	[Logo] nvarchar(255),
	[Address] nvarchar(255),
	[Region] int,
	[Tel] nvarchar(50),
	[Busline] nvarchar(255),
	[Hours] nvarchar(100),
	[Service] nvarchar(500),
	[Website] nvarchar(255),
	[Mappoint] nvarchar(100),
	[Body] ntext,
	[Discount] nvarchar(100),
	CONSTRAINT [PK_{prefix}shop] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}activity] (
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
	[Body] ntext,
	[Address] nvarchar(255),
	[Actdate] datetime,
	[Actedate] datetime,
	[Regsdate] datetime,
	[ActState] int,
	[Approve] bit,
	[Number] int,
	[Groupid] int,
	CONSTRAINT [PK_{prefix}activity] PRIMARY KEY ([Id])
)
GO

CREATE TABLE [{prefix}coupon] (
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
	[Discount] nvarchar(100),
	[Exptime] datetime,
	[BingType] int,
	[Img] nvarchar(255),
	[Body] ntext,
	CONSTRAINT [PK_{prefix}coupon] PRIMARY KEY ([Id])
)
GO
