-- Schema of the activity database (ActivityContext, MemberContext and the raw SQL of Activity.Service.MemberService).
-- Run once on an empty SQLite file: sqlite3 activity.db < ActivityModel/schema.sql
CREATE TABLE IF NOT EXISTS Activity (
    ActivityID INTEGER PRIMARY KEY,
    ActivityName nvarchar(500) NOT NULL,
    Description ntext,
    IsShow bit NOT NULL,
    IsDelete bit NOT NULL,
    Organizer nvarchar(500),
    ActivityHrefName nvarchar(500) NOT NULL,
    ActivityTypes int NOT NULL
);
CREATE TABLE IF NOT EXISTS ActivityImageMapping (
    ActivityImageMappingID uniqueidentifier PRIMARY KEY,
    ActivityID int NOT NULL REFERENCES Activity (ActivityID),
    ImageName nvarchar(100) NOT NULL,
    ImageFieldName uniqueidentifier NOT NULL,
    Extension varchar(25) NOT NULL,
    ImageUseType int NOT NULL,
    CreatedDateTime datetime NOT NULL,
    IsShow bit NOT NULL,
    IsDelete bit NOT NULL
);
CREATE TABLE IF NOT EXISTS Session (
    SessionID INTEGER PRIMARY KEY,
    ActivityID int NOT NULL REFERENCES Activity (ActivityID),
    SessionName nvarchar(500) NOT NULL,
    [Time] nvarchar(500),
    Place nvarchar(500),
    CheckInTimeText nvarchar(500),
    Lecturer nvarchar(500),
    Description ntext,
    RegStartDate datetime NOT NULL,
    RegEndDate datetime NOT NULL,
    IsSendMail bit,
    MailSubject ntext,
    MailContent ntext,
    IsDelete bit NOT NULL,
    IsShow bit NOT NULL,
    Applications int NOT NULL,
    [Limit] int NOT NULL
);
CREATE TABLE IF NOT EXISTS Register (
    RegID INTEGER PRIMARY KEY,
    RegNO nvarchar(50) NOT NULL,
    SessionID int NOT NULL REFERENCES Session (SessionID),
    MemberID int,
    IP nvarchar(50) NOT NULL,
    IsDelete bit NOT NULL,
    CreateDate datetime NOT NULL,
    IsCheckIn bit NOT NULL,
    AdultCount int,
    ChildCount int
);
CREATE TABLE IF NOT EXISTS RegisterIdentityMapping (
    RegisterIdentityMappingSN INTEGER PRIMARY KEY,
    [Identity] int NOT NULL,
    RegID int NOT NULL REFERENCES Register (RegID)
);
CREATE TABLE IF NOT EXISTS RegisterSourceOfInformationMapping (
    RegisterSourceOfInformationMappingSN INTEGER PRIMARY KEY,
    Information int NOT NULL,
    RegID int NOT NULL REFERENCES Register (RegID),
    OthrtInformation nvarchar(50)
);
CREATE TABLE IF NOT EXISTS HS_MemberProfile (
    MemberID INTEGER PRIMARY KEY,
    MemberType int, UserId uniqueidentifier, MemberStatus smallint, RegisterSourceId int,
    UserName nvarchar(50), NickName nvarchar(50), Gender smallint, BirthDate datetime, BirthDateCirca bit,
    PrimaryEmail nvarchar(255), IsPrimaryEmailConfirm bit, SecondaryEmail nvarchar(255), IsSecondaryEmailConfirm bit,
    IsPregnant bit, BabyDueDate datetime, NationCode nvarchar(50), HomePhone nvarchar(50), OfficePhone nvarchar(50),
    OfficePhoneExtension nvarchar(50), MobilePhone nvarchar(50), IsMobileConfirm bit, Fax nvarchar(50), Zip nvarchar(50),
    City nvarchar(50), District nvarchar(100), Street nvarchar(100), Address nvarchar(500), IsCompanyAddress bit,
    CompanyName nvarchar(50), CareerId int, EducationLevelId int, LivingAreaId int, WayToKnowId int, WayToKnowDesc nvarchar(50),
    IsTeacher bit, TeachingPreschoolAddress nvarchar(255), TeacherPositionId int, UseMaterialId int, UsekangarooMaterialId int,
    NurturingRoleId int, MaritalStatusId int, MateName nvarchar(50), MateBirthDate datetime, MateEmail nvarchar(50),
    RegisterIP nvarchar(50), CreatedDate datetime, ModifiedDate datetime, KimyPwd nvarchar(128), ShipPwd nvarchar(128),
    ShipEncryptPwd nvarchar(128), Password blob, FbId varchar(50), FbEmail nvarchar(255), MobileType varchar(50), MobileToken varchar(250)
);
CREATE TABLE IF NOT EXISTS HS_ChildProfiles (
    ChildID INTEGER PRIMARY KEY,
    MemberID int NOT NULL,
    Name nvarchar(50),
    Gender tinyint NOT NULL,
    BirthDate datetime,
    BirthDateCirca bit NOT NULL,
    IsFetal bit NOT NULL,
    CreationDate datetime NOT NULL,
    ModifiedDate datetime NOT NULL,
    IsDelete bit NOT NULL,
    DeletedDate datetime,
    IsPregnancy bit,
    DueDate datetime,
    Sort int
);
