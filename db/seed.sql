-- One row per field type. recId is the id every pNums.FieldType name of that type carries (and
-- Enums/States/surfaceFieldType/eSurfaceControlType): 4 and 5 are the numeric types, 7 the date;
-- 1, 2, 10-14, 16, 18, 19, 21-24 and 27-29 hold no value of their own and are never grid-edited.
INSERT INTO `surfacefieldtype` (`recId`, `surfaceFieldType`, `isActive`) VALUES
(1, 'Tab', 1),
(2, 'Group', 1),
(3, 'Text', 1),
(4, 'Number', 1),
(5, 'Decimal', 1),
(6, 'Lookup', 1),
(7, 'Date', 1),
(8, 'Boolean', 1),
(9, 'Text Area', 1),
(10, 'Heading', 1),
(11, 'Child Grid', 1),
(12, 'Sub Heading', 1),
(13, 'Label', 1),
(14, 'Button', 1),
(15, 'Multi Select', 1),
(16, 'Content', 1),
(17, 'Radio', 1),
(18, 'File', 1),
(19, 'Image', 1),
(20, 'Check List', 1),
(21, 'Notes', 1),
(22, 'Hyperlink', 1),
(23, 'UI Control', 1),
(24, 'Composite', 1),
(25, 'Calculation', 1),
(26, 'Date Range', 1),
(27, 'Video', 1),
(28, 'Related Field', 1),
(29, 'Closed Section', 1),
(30, 'Upload', 1),
(31, 'Cascading Lookup', 1),
(32, 'Email', 1),
(33, 'Alphanumeric', 1),
(34, 'Percentage', 1),
(35, 'Phone Number', 1),
(36, 'Mobile Phone', 1),
(37, 'Formatted Diagnosis', 1),
(38, 'Multi Text', 1),
(39, 'Text List', 1),
(40, 'URL List', 1),
(41, 'Dependable List', 1),
(42, 'Radio Button List', 1),
(43, 'Multi Boolean', 1),
(44, 'Rich Editor', 1),
(45, 'Module', 1),
(46, 'Json', 1),
(47, 'Record', 1),
(48, 'Tree', 1),
(49, 'Grid', 1),
(50, 'Data Source Grid', 1),
(51, 'Parent Grid', 1),
(52, 'Child List', 1),
(53, 'Parent Hierarchy', 1),
(54, 'Parent Child Hierarchy', 1),
(55, 'HTML Text', 1),
(56, 'Alert', 1),
(57, 'Linked App', 1),
(58, 'At', 1),
(59, 'Map', 1),
(60, 'Log Divider', 1),
(61, 'Tick', 1),
(62, 'Cross', 1),
(63, 'Back To Start Screen', 1),
(64, 'Save And New', 1),
(65, 'Save And Back', 1),
(66, 'Check For Response', 1),
(67, 'Print Button', 1),
(68, 'Forgot Password Link', 1),
(69, 'Navigate Referral', 1);

-- The installation (its code switches customer behaviour) and the demo users: an administrator who may
-- open the designer, a general user, and a manager (userType 4), for whom the grid control shows its
-- user-link column.
INSERT INTO `setup` (`recId`, `code`) VALUES (1, 'GLOB-1');
INSERT INTO `user` (`recId`, `name`, `userType`, `mimicUserType`) VALUES
(1, 'Ann Admin', 3, 0),
(2, 'Gary General', 1, 0),
(3, 'Mia Manager', 4, 0);

-- Module 10 is the surface module: its control is the template every surface's control is built from.
INSERT INTO `module` (`recId`, `module`, `control`, `objectName`, `isActive`) VALUES
(10, 'Surface', 'surface/surface.ascx', 'surface', 1);

-- The canvases: the demo surface in its own control, and in the grid control.
INSERT INTO `canvas` (`recId`, `name`, `display`, `surfaceId`, `control`) VALUES
(1, 'demo', 'Demo records', 1, ''),
(2, 'demogrid', 'Demo records (grid)', 1, 'surface/surface_grid.ascx');

-- The demo surface: one tab holding a group of fields of the common types, a colour picklist, grid
-- options that allow every row action with totals, and three records.
INSERT INTO `surface` (`recId`, `name`, `surface`, `isActive`) VALUES (1, 'demo', 'Demo records', 1);
INSERT INTO `surfacelookupcategory` (`recId`, `lookupCategory`, `isActive`) VALUES (1, 'Colours', 1);
INSERT INTO `surfacelookup` (`recId`, `categoryId`, `display`, `isActive`) VALUES
(1, 1, 'Red', 1),
(2, 1, 'Green', 1),
(3, 1, 'Blue', 1);
INSERT INTO `surfacefield` (`recId`, `surfaceId`, `surfaceFieldName`, `surfaceFieldDisplay`, `surfaceFieldTypeId`, `sequence`, `parentId`, `isActive`, `isGrid`, `isFilter`, `required`, `lookupCategory`) VALUES
(1, 1, 'Details', 'Details', 1, 1, 0, 1, 0, 0, 0, 0),
(2, 1, 'DetailsGeneral', 'General', 2, 2, 1, 1, 0, 0, 0, 0),
(3, 1, 'FullName', 'Full name', 3, 3, 2, 1, 1, 0, 1, 0),
(4, 1, 'Age', 'Age', 4, 4, 2, 1, 1, 0, 0, 0),
(5, 1, 'Amount', 'Amount', 5, 5, 2, 1, 1, 0, 0, 0),
(6, 1, 'Colour', 'Colour', 6, 6, 2, 1, 1, 1, 0, 1),
(7, 1, 'BirthDate', 'Birth date', 7, 7, 2, 1, 1, 0, 0, 0),
(8, 1, 'Active', 'Active', 8, 8, 2, 1, 1, 0, 0, 0);
INSERT INTO `surfacegridoptions` (`recId`, `surfaceId`, `allowEdit`, `allowView`, `allowRemove`, `allowClone`, `allowFilter`, `showAggregate`, `surfaceGridEditTypeId`, `pagingCount`) VALUES
(1, 1, 1, 1, 1, 1, 1, 1, 1, 10);
INSERT INTO `surfacegridaggregate` (`recId`, `surfaceId`, `surfaceFieldId`) VALUES (1, 1, 5);
INSERT INTO `surfaceitem` (`recId`, `surfaceId`, `createdBy`, `dateCreated`, `isActive`) VALUES
(1, 1, 1, '2026-01-05 09:00:00', 1),
(2, 1, 1, '2026-02-10 10:30:00', 1),
(3, 1, 2, '2026-03-15 14:15:00', 1);
INSERT INTO `surfacefielddata` (`surfaceId`, `surfaceItemId`, `surfaceFieldID`, `surfaceFieldValueChar`, `surfaceFieldValueNum`, `surfaceFieldValueDecimal`, `surfaceFieldValueDate`, `surfaceFieldValueBool`, `surfaceFieldLookupID`) VALUES
(1, 1, 3, 'Alice Adams', 0, 0, '1900-01-01', 0, 0),
(1, 1, 4, '', 34, 0, '1900-01-01', 0, 0),
(1, 1, 5, '', 0, 120.50, '1900-01-01', 0, 0),
(1, 1, 6, '', 0, 0, '1900-01-01', 0, 1),
(1, 1, 7, '', 0, 0, '1992-04-17', 0, 0),
(1, 1, 8, '', 0, 0, '1900-01-01', 1, 0),
(1, 2, 3, 'Bongani Bhengu', 0, 0, '1900-01-01', 0, 0),
(1, 2, 4, '', 51, 0, '1900-01-01', 0, 0),
(1, 2, 5, '', 0, 80.25, '1900-01-01', 0, 0),
(1, 2, 6, '', 0, 0, '1900-01-01', 0, 2),
(1, 2, 7, '', 0, 0, '1975-11-02', 0, 0),
(1, 2, 8, '', 0, 0, '1900-01-01', 0, 0),
(1, 3, 3, 'Carla Cloete', 0, 0, '1900-01-01', 0, 0),
(1, 3, 4, '', 28, 0, '1900-01-01', 0, 0),
(1, 3, 5, '', 0, 40.00, '1900-01-01', 0, 0),
(1, 3, 6, '', 0, 0, '1900-01-01', 0, 1),
(1, 3, 7, '', 0, 0, '1998-07-23', 0, 0),
(1, 3, 8, '', 0, 0, '1900-01-01', 1, 0);

-- The field designer's surfaces: bare (no fields, grid options only), each with its own canvas; their
-- fields are built in the designer. /pages/designer is the one to try by hand; the others belong to one
-- test each. Action type 700 with its actions lets the field modal offer actions and their sources;
-- types 1, 3, 6 and 7 are those the seeded fields and actions use, so their modal shows them.
INSERT INTO `surface` (`recId`, `name`, `surface`, `isActive`) VALUES
(70, 'designer', 'Field designer', 1),
(71, 'designertoggle', 'Designer: layout toggle', 1),
(72, 'designerfields', 'Designer: fields', 1),
(73, 'designerremove', 'Designer: remove', 1),
(74, 'designerpositions', 'Designer: positions', 1),
(75, 'designerpicklists', 'Designer: picklists', 1),
(76, 'designergrid', 'Designer: grid options', 1);
INSERT INTO `surfacegridoptions` (`recId`, `surfaceId`, `allowEdit`, `allowView`, `allowRemove`, `allowClone`, `allowFilter`, `surfaceGridEditTypeId`, `pagingCount`) VALUES
(70, 70, 1, 1, 1, 1, 1, 1, 0),
(71, 71, 1, 1, 1, 1, 1, 1, 0),
(72, 72, 1, 1, 1, 1, 1, 1, 0),
(73, 73, 1, 1, 1, 1, 1, 1, 0),
(74, 74, 1, 1, 1, 1, 1, 1, 0),
(75, 75, 1, 1, 1, 1, 1, 1, 0),
(76, 76, 1, 1, 1, 1, 1, 1, 0);
INSERT INTO `canvas` (`recId`, `name`, `display`, `surfaceId`, `control`) VALUES
(70, 'designer', 'Field designer', 70, ''),
(71, 'designertoggle', 'Designer: layout toggle', 71, ''),
(72, 'designerfields', 'Designer: fields', 72, ''),
(73, 'designerremove', 'Designer: remove', 73, ''),
(74, 'designerpositions', 'Designer: positions', 74, ''),
(75, 'designerpicklists', 'Designer: picklists', 75, ''),
(76, 'designergrid', 'Designer: grid options', 76, '');
INSERT INTO `surfaceactiontype` (`recId`, `actionType`, `isActive`) VALUES
(1, 'Branch', 1),
(3, 'Hide', 1),
(6, 'Summative', 1),
(7, 'Code', 1),
(700, 'Derived value', 1);
INSERT INTO `surfaceaction` (`recId`, `actionType`, `action`, `isActive`) VALUES
(700, 700, 'VAT', 1),
(701, 700, 'Age', 1),
(702, 700, 'Gender', 1);

-- Bulk update, notes, attachments, images and user links on records: the surface "casefiles"
-- (its own control at /pages/casefiles, the grid control at /pages/casefilesgrid) links records to
-- users and has bulk-update fields, a notes field, a file field, an upload field, an image field and
-- the child grid "casetasks", which links users too. The demo users appear in the user-link list.
INSERT IGNORE INTO `vusershared` (`recId`, `name`, `userDisplay`, `email`) VALUES
(1, 'Ann Admin', 'Ann Admin', 'ann@example.com'),
(2, 'Gary General', 'Gary General', 'gary@example.com'),
(3, 'Mia Manager', 'Mia Manager', 'mia@example.com');
INSERT INTO `canvas` (`recId`, `name`, `display`, `surfaceId`, `control`) VALUES
(60, 'casefiles', 'Case files', 60, ''),
(61, 'casefilesgrid', 'Case files (grid)', 60, 'surface/surface_grid.ascx');
INSERT INTO `surface` (`recId`, `name`, `surface`, `isActive`, `linkUser`) VALUES
(60, 'casefiles', 'Case files', 1, 1),
(61, 'casetasks', 'Case tasks', 1, 1);
INSERT INTO `surfacelookupcategory` (`recId`, `lookupCategory`, `isActive`) VALUES (600, 'Case stages', 1);
INSERT INTO `surfacelookup` (`recId`, `categoryId`, `display`, `isActive`) VALUES
(600, 600, 'Open', 1),
(601, 600, 'Closed', 1);
INSERT INTO `surfacefield` (`recId`, `surfaceId`, `surfaceFieldName`, `surfaceFieldDisplay`, `surfaceFieldTypeId`, `sequence`, `parentId`, `isActive`, `isGrid`, `enableBulkUpdate`, `lookupCategory`, `relationalSurface`) VALUES
(600, 60, 'CaseTab', 'Case', 1, 1, 0, 1, 0, 0, 0, ''),
(601, 60, 'CaseGeneral', 'General', 2, 2, 600, 1, 0, 0, 0, ''),
(602, 60, 'CaseTitle', 'Title', 3, 3, 601, 1, 1, 0, 0, ''),
(603, 60, 'Score', 'Score', 4, 4, 601, 1, 1, 1, 0, ''),
(604, 60, 'Fee', 'Fee', 5, 5, 601, 1, 1, 1, 0, ''),
(605, 60, 'Stage', 'Stage', 6, 6, 601, 1, 1, 1, 600, ''),
(606, 60, 'Remarks', 'Remarks', 9, 7, 601, 1, 1, 1, 0, ''),
(607, 60, 'CaseNotes', 'Notes', 21, 8, 601, 1, 1, 0, 0, ''),
(608, 60, 'CaseFiles', 'Files', 18, 9, 601, 1, 1, 0, 0, ''),
(609, 60, 'Photo', 'Photo', 30, 10, 601, 1, 0, 0, 0, ''),
(610, 60, 'Picture', 'Picture', 19, 11, 601, 1, 1, 0, 0, ''),
(611, 60, 'CaseTasks', 'Tasks', 11, 12, 601, 1, 0, 0, 0, 'casetasks'),
(620, 61, 'ParentSurfaceItemId', 'Case', 4, 1, 0, 1, 0, 0, 0, ''),
(621, 61, 'TaskName', 'Task', 3, 2, 0, 1, 1, 0, 0, '');
INSERT INTO `surfacegridoptions` (`recId`, `surfaceId`, `allowEdit`, `allowView`, `allowRemove`, `allowClone`, `allowFilter`, `surfaceGridEditTypeId`, `pagingCount`) VALUES
(60, 60, 1, 1, 1, 1, 1, 1, 50),
(61, 61, 1, 1, 1, 1, 1, 1, 10);
INSERT INTO `surfaceitem` (`recId`, `surfaceId`, `createdBy`, `dateCreated`, `isActive`, `userLink`) VALUES
(600, 60, 1, '2026-01-06 09:00:00', 1, 0),
(601, 60, 1, '2026-01-07 09:00:00', 1, 0),
(602, 60, 1, '2026-01-08 09:00:00', 1, 0),
(603, 60, 1, '2026-01-09 09:00:00', 1, 0),
(604, 60, 1, '2026-01-10 09:00:00', 1, 0),
(605, 60, 1, '2026-01-11 09:00:00', 1, 0),
(610, 61, 1, '2026-01-12 09:00:00', 1, 0);
INSERT INTO `surfacefielddata` (`recId`, `surfaceId`, `surfaceItemId`, `surfaceFieldID`, `surfaceFieldValueChar`, `surfaceFieldValueNum`, `surfaceFieldValueDecimal`, `surfaceFieldLookupID`) VALUES
(6000, 60, 600, 602, 'Bulk case one', 0, 0, 0),
(6001, 60, 600, 603, '', 1, 0, 0),
(6002, 60, 600, 604, '', 0, 10.00, 0),
(6003, 60, 600, 605, '', 0, 0, 600),
(6004, 60, 601, 602, 'Bulk case two', 0, 0, 0),
(6005, 60, 601, 603, '', 2, 0, 0),
(6006, 60, 602, 602, 'Notes and files case', 0, 0, 0),
(6007, 60, 603, 602, 'Case for Gary', 0, 0, 0),
(6008, 60, 604, 602, 'Case for nobody', 0, 0, 0),
(6009, 60, 605, 602, 'Image case', 0, 0, 0),
(6010, 61, 610, 620, '', 602, 0, 0),
(6011, 61, 610, 621, 'Call the client', 0, 0, 0);
INSERT INTO `note` (`recId`, `moduleId`, `typeId`, `entityId`, `userIdSaved`, `title`, `caption`, `fieldName`, `dateSaved`, `isActive`) VALUES
(600, 10, 4, 602, 1, 'Ann Admin (05/01/2026)', '<p>The first note on this case.</p>', 'CaseNotes', '2026-01-05 08:00:00', 1);

-- The grid control's record buttons. 'recordbuttons' (published, sorted by name) shows in the grid control with the
-- record buttons as grid button fields: Dictated/Sent toggles, the candidate report, account (Debtors),
-- sales (Sales), Mediswitch and a composite that opens the record on the canvas 'recordbuttonsopen'.
-- 'Profiles' with its companion 'Student profiles Columns' is the STUD-1 variant (canvas
-- 'profilesactivestudent'); 'PatientManagement' is the SHOU-1 variant and holds the patient form buttons.
INSERT INTO `surface` (`recId`, `name`, `surface`, `isActive`, `isPublished`) VALUES
(80, 'recordbuttons', 'Record buttons', 1, 1),
(81, 'Profiles', 'Profiles', 1, 0),
(82, 'profilecolumns', 'Student profiles Columns', 1, 0),
(83, 'PatientManagement', 'Patient management', 1, 0);
INSERT INTO `canvas` (`recId`, `name`, `display`, `surfaceId`, `control`) VALUES
(80, 'recordbuttons', 'Record buttons', 80, 'surface/surface_grid.ascx'),
(81, 'recordbuttonsopen', 'Record buttons: opened record', 80, 'surface/surface_grid.ascx'),
(82, 'profilesactivestudent', 'Student profiles', 81, 'surface/surface_grid.ascx'),
(83, 'patientmanagement', 'Patient management', 83, 'surface/surface_grid.ascx');
INSERT INTO `surfacegridoptions` (`recId`, `surfaceId`, `allowEdit`, `allowView`, `allowRemove`, `allowClone`, `allowFilter`, `surfaceGridEditTypeId`, `pagingCount`, `defaultSort`) VALUES
(80, 80, 1, 1, 1, 1, 0, 1, 0, 'RecordButtons_Name ASC'),
(81, 81, 1, 1, 1, 1, 1, 1, 0, ''),
(82, 82, 1, 1, 1, 1, 0, 1, 0, ''),
(83, 83, 1, 1, 1, 1, 0, 1, 0, '');
INSERT INTO `surfacelookupcategory` (`recId`, `lookupCategory`, `isActive`) VALUES (800, 'Profile statuses', 1);
INSERT INTO `surfacelookup` (`recId`, `categoryId`, `display`, `isActive`) VALUES
(800, 800, 'Active Student', 1),
(801, 800, 'Alumni', 1);
INSERT INTO `medicalscheme` (`recId`, `code`, `name`) VALUES
(800, 'GEMS8', 'Government Employees Medical Scheme'),
(801, 'DISC8', 'Discovery Health Medical Scheme');
INSERT INTO `surfacefield` (`recId`, `surfaceId`, `surfaceFieldName`, `surfaceFieldDisplay`, `surfaceFieldTypeId`, `sequence`, `parentId`, `isActive`, `isGrid`, `isFilter`, `lookupCategory`, `controlText`, `contentId`) VALUES
(800, 80, 'RecordButtonsMain', 'Record', 1, 1, 0, 1, 0, 0, 0, '', 0),
(801, 80, 'RecordButtonsGeneral', 'General', 2, 2, 800, 1, 0, 0, 0, '', 0),
(802, 80, 'RecordButtons_Name', 'Name', 3, 3, 801, 1, 1, 0, 0, '', 0),
(803, 80, 'PatientProfileHeader_Dictated', 'Dictated', 8, 4, 801, 1, 0, 0, 0, '', 0),
(804, 80, 'PatientProfileHeader_Sent', 'Sent', 8, 5, 801, 1, 0, 0, 0, '', 0),
(805, 80, 'PatientInformation_PatientDetails_Dictated', 'Dictated', 14, 6, 801, 1, 1, 0, 0, '', 0),
(806, 80, 'PatientInformation_PatientDetails_Sent', 'Sent', 14, 7, 801, 1, 1, 0, 0, '', 0),
(807, 80, 'ProfileHeader_SBFCandidateReport', 'Report', 14, 8, 801, 1, 1, 0, 0, 'PDF', 0),
(808, 80, 'Debtors', 'Account', 14, 9, 801, 1, 1, 0, 0, '', 0),
(809, 80, 'Sales', 'Sales', 14, 10, 801, 1, 1, 0, 0, '', 0),
(810, 80, 'Mediswitch', 'Mediswitch', 14, 11, 801, 1, 1, 0, 0, '', 0),
(811, 80, 'RecordButtons_Open', 'Open', 24, 12, 801, 1, 1, 0, 0, '', 81),
(820, 81, 'Profile_Name', 'Name', 3, 1, 0, 1, 1, 0, 0, '', 0),
(821, 81, 'Profile_Status', 'Status', 6, 2, 0, 1, 1, 1, 800, '', 0),
(822, 81, 'Profile_Email', 'Email', 3, 3, 0, 1, 1, 0, 0, '', 0),
(830, 82, 'ProfileColumns_Field', 'Field', 3, 1, 0, 1, 1, 0, 0, '', 0),
(831, 82, 'ProfileColumns_OnGrid', 'On grid', 8, 2, 0, 1, 1, 0, 0, '', 0),
(840, 83, 'PatientInformation', 'Patient', 1, 1, 0, 1, 0, 0, 0, '', 0),
(841, 83, 'PatientInformation_PatientDetails', 'Patient details', 2, 2, 840, 1, 0, 0, 0, '', 0),
(842, 83, 'PatientInformation_PatientDetails_FirstNames', 'First names', 3, 3, 841, 1, 1, 0, 0, '', 0),
(843, 83, 'PatientInformation_MedicalAidIfapplicable_MedicalAidSchemeName', 'Medical aid', 3, 4, 841, 1, 1, 0, 0, '', 0),
(844, 83, 'PatientInformation_PatientDetails_ResidentialAddress', 'Residential address', 9, 5, 841, 1, 0, 0, 0, '', 0),
(845, 83, 'PatientInformation_PatientDetails_CopyResidentialToPostal', 'Copy to postal', 14, 6, 841, 1, 0, 0, 0, '', 0),
(846, 83, 'PatientInformation_PatientDetails_PostalAddress', 'Postal address', 9, 7, 841, 1, 0, 0, 0, '', 0),
(847, 83, 'PatientProfile_PatientStatus', 'Visit status', 14, 8, 841, 1, 0, 0, 0, 'Status: Pending', 0);
INSERT INTO `surfaceitem` (`recId`, `surfaceId`, `createdBy`, `dateCreated`, `isActive`) VALUES
(800, 80, 1, '2026-04-01 09:00:00', 1),
(801, 80, 1, '2026-04-02 09:00:00', 1),
(802, 80, 1, '2026-04-03 09:00:00', 1),
(810, 81, 1, '2026-04-01 09:00:00', 1),
(811, 81, 1, '2026-04-02 09:00:00', 1),
(812, 82, 1, '2026-04-01 09:00:00', 1),
(813, 82, 1, '2026-04-01 09:00:00', 1),
(820, 83, 1, '2026-04-01 09:00:00', 1);
INSERT INTO `surfacefielddata` (`recId`, `surfaceId`, `surfaceItemId`, `surfaceFieldID`, `surfaceFieldValueChar`, `surfaceFieldValueBool`, `surfaceFieldLookupID`) VALUES
(8000, 80, 800, 802, 'Zola Zulu', 0, 0),
(8001, 80, 800, 803, '', 0, 0),
(8002, 80, 800, 804, '', 1, 0),
(8003, 80, 801, 802, 'Adam Apple', 0, 0),
(8004, 80, 801, 803, '', 1, 0),
(8005, 80, 801, 804, '', 0, 0),
(8006, 80, 802, 802, 'Mike Moyo', 0, 0),
(8007, 80, 802, 803, '', 0, 0),
(8008, 80, 802, 804, '', 0, 0),
(8010, 81, 810, 820, 'Sipho Student', 0, 0),
(8011, 81, 810, 821, '', 0, 800),
(8012, 81, 810, 822, 'sipho@example.org', 0, 0),
(8013, 81, 811, 820, 'Alma Alumna', 0, 0),
(8014, 81, 811, 821, '', 0, 801),
(8015, 81, 811, 822, 'alma@example.org', 0, 0),
(8020, 82, 812, 830, 'Profile_Email', 0, 0),
(8021, 82, 812, 831, '', 0, 0),
(8022, 82, 813, 830, 'Profile_Name', 0, 0),
(8023, 82, 813, 831, '', 1, 0),
(8030, 83, 820, 842, 'Thandi', 0, 0),
(8031, 83, 820, 843, 'GEMS8', 0, 0),
(8032, 83, 820, 844, '12 Long Street, Cape Town', 0, 0),
(8033, 83, 820, 846, '', 0, 0);

-- Calculated fields and field actions. /pages/calcfields: Average = Amount / Count (Divide) and Grade =
-- the band of Score in the surface calcbands (Lookup). /pages/calcsum: Lines total = the sum of Amount
-- over the record's child lines (Sum). /pages/patientagegrid: editing a patient works out the age from
-- the date of birth (field names the code fixes). /pages/copyparent: in a child line (Add), the Copy
-- buttons copy the parent's name and the line's own name. /pages/savemail mails the admin on each save
-- (Surface Save). /pages/examcode: saving an exam code records it as Ann's last used (code 40). The
-- grid canvases (...grid) open records read-only.
INSERT INTO `surfaceaction` (`recId`, `actionType`, `action`, `isActive`) VALUES
(40, 1, 'Divide', 1),
(41, 1, 'Lookup', 1),
(42, 6, 'Sum', 1),
(43, 1, 'Copy', 1),
(44, 0, 'Surface Save', 1);
INSERT INTO `surface` (`recId`, `name`, `surface`, `isActive`, `surfaceActionId`) VALUES
(40, 'calcfields', 'Calculated fields', 1, 0),
(41, 'calcbands', 'Grade bands', 1, 0),
(42, 'calclines', 'Lines', 1, 0),
(43, 'patientage', 'Patient age', 1, 0),
(44, 'copyparent', 'Copy: parent', 1, 0),
(45, 'copychild', 'Copy: child', 1, 0),
(46, 'savemail', 'Saved with mail', 1, 44),
(47, 'examcode', 'Exam codes', 1, 0),
(48, 'calcsum', 'Sum of lines', 1, 0);
INSERT INTO `surfacegridoptions` (`recId`, `surfaceId`, `allowEdit`, `allowView`, `allowRemove`, `allowClone`, `allowFilter`, `surfaceGridEditTypeId`, `pagingCount`) VALUES
(40, 40, 1, 1, 1, 0, 0, 1, 10),
(41, 41, 1, 1, 1, 0, 0, 1, 10),
(42, 42, 1, 1, 1, 0, 0, 1, 10),
(43, 43, 1, 1, 1, 0, 0, 1, 10),
(44, 44, 1, 1, 1, 0, 0, 1, 10),
(45, 45, 1, 1, 1, 0, 0, 1, 10),
(46, 46, 1, 1, 1, 0, 0, 1, 10),
(47, 47, 1, 1, 1, 0, 0, 1, 10),
(48, 48, 1, 1, 1, 0, 0, 1, 10);
INSERT INTO `canvas` (`recId`, `name`, `display`, `surfaceId`, `control`) VALUES
(40, 'calcfields', 'Calculated fields', 40, ''),
(41, 'calcfieldsgrid', 'Calculated fields (grid)', 40, 'surface/surface_grid.ascx'),
(42, 'patientagegrid', 'Patient age (grid)', 43, 'surface/surface_grid.ascx'),
(43, 'patientage', 'Patient age', 43, ''),
(44, 'copyparent', 'Copy: parent', 44, ''),
(46, 'savemail', 'Saved with mail', 46, ''),
(47, 'examcode', 'Exam codes', 47, ''),
(48, 'calcsum', 'Sum of lines', 48, ''),
(49, 'calcsumgrid', 'Sum of lines (grid)', 48, 'surface/surface_grid.ascx');
INSERT INTO `surfacefield` (`recId`, `surfaceId`, `surfaceFieldName`, `surfaceFieldDisplay`, `surfaceFieldTypeId`, `sequence`, `parentId`, `isActive`, `isGrid`, `actionType`, `action`, `actionSource`, `actionValue`, `relationalSurface`) VALUES
(400, 40, 'Calc', 'Calculations', 1, 1, 0, 1, 0, 0, 0, 0, '', ''),
(401, 40, 'Calc_General', 'General', 2, 2, 400, 1, 0, 0, 0, 0, '', ''),
(402, 40, 'Calc_Amount', 'Amount', 5, 3, 401, 1, 1, 0, 0, 0, '', ''),
(403, 40, 'Calc_Count', 'Count', 5, 4, 401, 1, 1, 0, 0, 0, '', ''),
(404, 40, 'Calc_Average', 'Average', 25, 5, 401, 1, 1, 1, 40, 402, '403', ''),
(405, 40, 'Calc_Score', 'Score', 4, 6, 401, 1, 1, 0, 0, 0, '', ''),
(406, 40, 'Calc_Grade', 'Grade', 25, 7, 401, 1, 1, 1, 41, 405, '41', ''),
(410, 41, 'Band_Bottom', 'From', 5, 1, 0, 1, 1, 0, 0, 0, '', ''),
(411, 41, 'Band_Top', 'To', 5, 2, 0, 1, 1, 0, 0, 0, '', ''),
(412, 41, 'Band_Lookup', 'Grade', 3, 3, 0, 1, 1, 0, 0, 0, '', ''),
(420, 42, 'ParentSurfaceItemId', 'Parent', 4, 1, 0, 1, 0, 0, 0, 0, '', ''),
(421, 42, 'Line_Amount', 'Amount', 5, 2, 0, 1, 1, 0, 0, 0, '', ''),
(430, 43, 'PatientInformation', 'Patient information', 1, 1, 0, 1, 0, 0, 0, 0, '', ''),
(431, 43, 'PatientInformation_PatientDetails', 'Patient details', 2, 2, 430, 1, 0, 0, 0, 0, '', ''),
(432, 43, 'PatientInformation_PatientDetails_IDPassportNumber', 'ID number', 3, 3, 431, 1, 1, 0, 0, 0, '', ''),
(433, 43, 'PatientInformation_PatientDetails_DateofBirth', 'Date of birth', 7, 4, 431, 1, 1, 0, 0, 0, '', ''),
(434, 43, 'PatientInformation_PatientDetails_Age', 'Age', 4, 5, 431, 1, 1, 0, 0, 0, '', ''),
(440, 44, 'CopyParent_Name', 'Name', 3, 1, 0, 1, 1, 0, 0, 0, '', ''),
(442, 44, 'CopyParent_Family', 'Family', 2, 2, 0, 1, 0, 0, 0, 0, '', ''),
(441, 44, 'CopyParent_Children', 'Children', 11, 2, 442, 1, 0, 0, 0, 0, '', 'copychild'),
(450, 45, 'ParentSurfaceItemId', 'Parent', 4, 1, 0, 1, 0, 0, 0, 0, '', ''),
(451, 45, 'CopyChild_ParentName', 'Parent name', 3, 2, 0, 1, 1, 1, 43, 440, '', ''),
(452, 45, 'CopyChild_Name', 'Name', 3, 3, 0, 1, 1, 0, 0, 0, '', ''),
(453, 45, 'CopyChild_Nickname', 'Nickname', 3, 4, 0, 1, 1, 1, 43, 452, '', ''),
(460, 46, 'SaveMail_Note', 'Note', 3, 1, 0, 1, 1, 0, 0, 0, '', ''),
(470, 47, 'ExamCode_Code', 'Exam code', 25, 1, 0, 1, 1, 7, 0, 0, '', ''),
(480, 48, 'Sum_Name', 'Name', 3, 1, 0, 1, 1, 0, 0, 0, '', ''),
(483, 48, 'Sum_Detail', 'Detail', 2, 2, 0, 1, 0, 0, 0, 0, '', ''),
(481, 48, 'Sum_Lines', 'Lines', 11, 2, 483, 1, 0, 0, 0, 0, '', 'calclines'),
(482, 48, 'Sum_Total', 'Lines total', 5, 3, 0, 1, 1, 6, 42, 421, '42', '');
INSERT INTO `surfaceitem` (`recId`, `surfaceId`, `createdBy`, `dateCreated`, `isActive`) VALUES
(400, 40, 1, '2026-01-05 09:00:00', 1),
(410, 41, 1, '2026-01-05 09:00:00', 1),
(411, 41, 1, '2026-01-05 09:00:00', 1),
(412, 41, 1, '2026-01-05 09:00:00', 1),
(420, 42, 1, '2026-01-05 09:00:00', 1),
(421, 42, 1, '2026-01-05 09:00:00', 1),
(422, 42, 1, '2026-01-05 09:00:00', 1),
(430, 43, 1, '2026-01-05 09:00:00', 1),
(440, 44, 1, '2026-01-05 09:00:00', 1),
(480, 48, 1, '2026-01-05 09:00:00', 1);
INSERT INTO `surfacefielddata` (`recId`, `surfaceId`, `surfaceItemId`, `surfaceFieldID`, `surfaceFieldValueChar`, `surfaceFieldValueNum`, `surfaceFieldValueDecimal`, `surfaceFieldValueDate`) VALUES
(4000, 40, 400, 402, '', 0, 9, '1900-01-01'),
(4001, 40, 400, 403, '', 0, 4, '1900-01-01'),
(4002, 40, 400, 405, '', 80, 0, '1900-01-01'),
(4003, 40, 400, 404, '2.25', 0, 0, '1900-01-01'),
(4004, 40, 400, 406, 'Distinction', 0, 0, '1900-01-01'),
(4005, 48, 480, 480, 'Three lines', 0, 0, '1900-01-01'),
(4006, 48, 480, 482, '', 0, 0, '1900-01-01'),
(4010, 41, 410, 410, '', 0, 75, '1900-01-01'),
(4011, 41, 410, 411, '', 0, 0, '1900-01-01'),
(4012, 41, 410, 412, 'Distinction', 0, 0, '1900-01-01'),
(4013, 41, 411, 410, '', 0, 50, '1900-01-01'),
(4014, 41, 411, 411, '', 0, 74, '1900-01-01'),
(4015, 41, 411, 412, 'Pass', 0, 0, '1900-01-01'),
(4016, 41, 412, 410, '', 0, 0, '1900-01-01'),
(4017, 41, 412, 411, '', 0, 49, '1900-01-01'),
(4018, 41, 412, 412, 'Fail', 0, 0, '1900-01-01'),
(4020, 42, 420, 420, '', 480, 0, '1900-01-01'),
(4021, 42, 420, 421, '', 0, 10.25, '1900-01-01'),
(4022, 42, 421, 420, '', 480, 0, '1900-01-01'),
(4023, 42, 421, 421, '', 0, 20.5, '1900-01-01'),
(4024, 42, 422, 420, '', 480, 0, '1900-01-01'),
(4025, 42, 422, 421, '', 0, 5, '1900-01-01'),
(4030, 43, 430, 432, '9005155800087', 0, 0, '1900-01-01'),
(4031, 43, 430, 433, '', 0, 0, '1990-05-15'),
(4032, 43, 430, 434, '', 0, 0, '1900-01-01'),
(4040, 44, 440, 440, 'Parent Pat', 0, 0, '1900-01-01');
INSERT INTO `surfaceitemcode` (`recId`, `userId`, `status`, `lastUsed`) VALUES (40, 1, 'Active', 0);

-- The grid (list, paging, search, filters, totals, tabs, compare): "gridjobs" has twelve records
-- in pages of 10, filters on a picklist, on a text with blanks, on a year-only date and on a text
-- that shows only when the picklist filter has "Fruit" chosen, and totals of two number columns;
-- "gridtabs" is a tabbed grid edited in the row; "gridcompare" opens in two compare columns;
-- "gridempty" has no records. Each opens in its own control and in the grid control. The Variety
-- filter's action is the one "Visible" action (recId 30), which the code finds by its name.
INSERT INTO `canvas` (`recId`, `name`, `display`, `surfaceId`, `control`) VALUES
(10, 'gridjobs', 'Grid jobs', 10, ''),
(11, 'gridjobsgrid', 'Grid jobs (grid)', 10, 'surface/surface_grid.ascx'),
(12, 'gridtabs', 'Tabbed grid', 11, ''),
(13, 'gridtabsgrid', 'Tabbed grid (grid)', 11, 'surface/surface_grid.ascx'),
(14, 'gridcompare', 'Compare records', 12, ''),
(15, 'gridcomparegrid', 'Compare records (grid)', 12, 'surface/surface_grid.ascx'),
(16, 'gridempty', 'Empty grid', 13, ''),
(17, 'gridemptygrid', 'Empty grid (grid)', 13, 'surface/surface_grid.ascx');
INSERT INTO `surface` (`recId`, `name`, `surface`, `isActive`, `columnCount`, `isComparable`) VALUES
(10, 'gridjobs', 'Grid jobs', 1, 0, 0),
(11, 'gridtabs', 'Tabbed grid', 1, 0, 0),
(12, 'gridcompare', 'Compare records', 1, 2, 1),
(13, 'gridempty', 'Empty grid', 1, 0, 0);
INSERT INTO `surfacelookupcategory` (`recId`, `lookupCategory`, `isActive`) VALUES (100, 'Produce kinds', 1);
INSERT INTO `surfacelookup` (`recId`, `categoryId`, `display`, `isActive`) VALUES
(100, 100, 'Fruit', 1),
(101, 100, 'Vegetable', 1);
INSERT INTO `surfacefield` (`recId`, `surfaceId`, `surfaceFieldName`, `surfaceFieldDisplay`, `surfaceFieldTypeId`, `surfaceDateTypeId`, `sequence`, `parentId`, `isActive`, `isGrid`, `isFilter`, `isComparable`, `lookupCategory`, `actionType`, `action`, `actionSource`, `actionValue`) VALUES
(100, 10, 'Produce', 'Produce', 1, 0, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(101, 10, 'ProduceDetails', 'Details', 2, 0, 2, 100, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(102, 10, 'Title', 'Title', 3, 0, 3, 101, 1, 1, 0, 0, 0, 0, 0, 0, ''),
(103, 10, 'Kind', 'Kind', 6, 0, 4, 101, 1, 1, 1, 0, 100, 0, 0, 0, ''),
(104, 10, 'Variety', 'Variety', 3, 0, 5, 101, 1, 1, 1, 0, 0, 3, 30, 103, 'Fruit'),
(105, 10, 'Grade', 'Grade', 3, 0, 6, 101, 1, 1, 1, 0, 0, 0, 0, 0, ''),
(106, 10, 'Harvest', 'Harvest year', 7, 3, 7, 101, 1, 1, 1, 0, 0, 0, 0, 0, ''),
(107, 10, 'Weight', 'Weight', 5, 0, 8, 101, 1, 1, 0, 0, 0, 0, 0, 0, ''),
(108, 10, 'Boxes', 'Boxes', 4, 0, 9, 101, 1, 1, 0, 0, 0, 0, 0, 0, ''),
(120, 11, 'First', 'First', 1, 0, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(121, 11, 'FirstGroup', 'Names', 2, 0, 2, 120, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(122, 11, 'Player', 'Player', 3, 0, 3, 121, 1, 1, 0, 0, 0, 0, 0, 0, ''),
(123, 11, 'Second', 'Second', 1, 0, 4, 0, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(124, 11, 'SecondGroup', 'Scores', 2, 0, 5, 123, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(125, 11, 'Score', 'Score', 4, 0, 6, 124, 1, 1, 0, 0, 0, 0, 0, 0, ''),
(130, 12, 'Station', 'Station', 1, 0, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(131, 12, 'StationDetails', 'Details', 2, 0, 2, 130, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(132, 12, 'Callsign', 'Call sign', 3, 0, 3, 131, 1, 1, 1, 1, 0, 0, 0, 0, ''),
(133, 12, 'City', 'City', 3, 0, 4, 131, 1, 1, 0, 0, 0, 0, 0, 0, ''),
(134, 12, 'Rating', 'Rating', 4, 0, 5, 131, 1, 1, 0, 0, 0, 0, 0, 0, ''),
(140, 13, 'Nothing', 'Nothing', 1, 0, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(141, 13, 'NothingDetails', 'Details', 2, 0, 2, 140, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(142, 13, 'Label', 'Label', 3, 0, 3, 141, 1, 1, 1, 0, 0, 0, 0, 0, ''),
(143, 13, 'Cost', 'Cost', 5, 0, 4, 141, 1, 1, 0, 0, 0, 0, 0, 0, '');
INSERT INTO `surfacegridoptions` (`recId`, `surfaceId`, `allowEdit`, `allowView`, `allowFilter`, `showAggregate`, `isTabbed`, `surfaceGridEditTypeId`, `pagingCount`) VALUES
(10, 10, 1, 1, 1, 1, 0, 1, 10),
(11, 11, 1, 1, 0, 0, 1, 2, 10),
(12, 12, 1, 1, 0, 0, 0, 1, 10),
(13, 13, 1, 1, 1, 1, 0, 1, 10);
INSERT INTO `surfacegridaggregate` (`recId`, `surfaceId`, `surfaceFieldId`) VALUES
(10, 10, 107),
(11, 10, 108),
(12, 13, 143),
(13, 11, 125);
INSERT INTO `surfaceitem` (`recId`, `surfaceId`, `createdBy`, `dateCreated`, `isActive`) VALUES
(100, 10, 1, '2026-01-01 09:00:00', 1),
(101, 10, 1, '2026-01-02 09:00:00', 1),
(102, 10, 1, '2026-01-03 09:00:00', 1),
(103, 10, 1, '2026-01-04 09:00:00', 1),
(104, 10, 1, '2026-01-05 09:00:00', 1),
(105, 10, 1, '2026-01-06 09:00:00', 1),
(106, 10, 1, '2026-01-07 09:00:00', 1),
(107, 10, 1, '2026-01-08 09:00:00', 1),
(108, 10, 1, '2026-01-09 09:00:00', 1),
(109, 10, 1, '2026-01-10 09:00:00', 1),
(110, 10, 1, '2026-01-11 09:00:00', 1),
(111, 10, 1, '2026-01-12 09:00:00', 1),
(120, 11, 1, '2026-02-01 09:00:00', 1),
(121, 11, 1, '2026-02-02 09:00:00', 1),
(122, 11, 1, '2026-02-03 09:00:00', 1),
(130, 12, 1, '2026-03-01 09:00:00', 1),
(131, 12, 1, '2026-03-02 09:00:00', 1),
(132, 12, 1, '2026-03-03 09:00:00', 1);
INSERT INTO `surfacefielddata` (`recId`, `surfaceId`, `surfaceItemId`, `surfaceFieldID`, `surfaceFieldValueChar`, `surfaceFieldValueNum`, `surfaceFieldValueDecimal`, `surfaceFieldValueDate`, `surfaceFieldValueBool`, `surfaceFieldLookupID`) VALUES
(1000, 10, 100, 102, 'Apple', 0, 0, '1900-01-01', 0, 0),
(1001, 10, 100, 103, '', 0, 0, '1900-01-01', 0, 100),
(1002, 10, 100, 104, 'Gala', 0, 0, '1900-01-01', 0, 0),
(1003, 10, 100, 105, 'A', 0, 0, '1900-01-01', 0, 0),
(1004, 10, 100, 106, '', 0, 0, '2021-01-01', 0, 0),
(1005, 10, 100, 107, '', 0, 10.5, '1900-01-01', 0, 0),
(1006, 10, 100, 108, '', 3, 0, '1900-01-01', 0, 0),
(1007, 10, 101, 102, 'Pear', 0, 0, '1900-01-01', 0, 0),
(1008, 10, 101, 103, '', 0, 0, '1900-01-01', 0, 100),
(1009, 10, 101, 104, 'Bosc', 0, 0, '1900-01-01', 0, 0),
(1010, 10, 101, 105, 'B', 0, 0, '1900-01-01', 0, 0),
(1011, 10, 101, 106, '', 0, 0, '2022-01-01', 0, 0),
(1012, 10, 101, 107, '', 0, 8.25, '1900-01-01', 0, 0),
(1013, 10, 101, 108, '', 2, 0, '1900-01-01', 0, 0),
(1014, 10, 102, 102, 'Carrot', 0, 0, '1900-01-01', 0, 0),
(1015, 10, 102, 103, '', 0, 0, '1900-01-01', 0, 101),
(1016, 10, 102, 105, 'A', 0, 0, '1900-01-01', 0, 0),
(1017, 10, 102, 106, '', 0, 0, '2021-01-01', 0, 0),
(1018, 10, 102, 107, '', 0, 4, '1900-01-01', 0, 0),
(1019, 10, 102, 108, '', 5, 0, '1900-01-01', 0, 0),
(1020, 10, 103, 102, 'Plum', 0, 0, '1900-01-01', 0, 0),
(1021, 10, 103, 103, '', 0, 0, '1900-01-01', 0, 100),
(1022, 10, 103, 104, 'Satsuma', 0, 0, '1900-01-01', 0, 0),
(1023, 10, 103, 106, '', 0, 0, '2023-01-01', 0, 0),
(1024, 10, 103, 107, '', 0, 6, '1900-01-01', 0, 0),
(1025, 10, 103, 108, '', 1, 0, '1900-01-01', 0, 0),
(1026, 10, 104, 102, 'Leek', 0, 0, '1900-01-01', 0, 0),
(1027, 10, 104, 103, '', 0, 0, '1900-01-01', 0, 101),
(1028, 10, 104, 105, 'B', 0, 0, '1900-01-01', 0, 0),
(1029, 10, 104, 106, '', 0, 0, '2022-01-01', 0, 0),
(1030, 10, 104, 107, '', 0, 3.5, '1900-01-01', 0, 0),
(1031, 10, 104, 108, '', 4, 0, '1900-01-01', 0, 0),
(1032, 10, 105, 102, 'Cherry', 0, 0, '1900-01-01', 0, 0),
(1033, 10, 105, 103, '', 0, 0, '1900-01-01', 0, 100),
(1034, 10, 105, 104, 'Bing', 0, 0, '1900-01-01', 0, 0),
(1035, 10, 105, 105, 'A', 0, 0, '1900-01-01', 0, 0),
(1036, 10, 105, 106, '', 0, 0, '2023-01-01', 0, 0),
(1037, 10, 105, 107, '', 0, 2, '1900-01-01', 0, 0),
(1038, 10, 105, 108, '', 6, 0, '1900-01-01', 0, 0),
(1039, 10, 106, 102, 'Onion', 0, 0, '1900-01-01', 0, 0),
(1040, 10, 106, 103, '', 0, 0, '1900-01-01', 0, 101),
(1041, 10, 106, 106, '', 0, 0, '2021-01-01', 0, 0),
(1042, 10, 106, 107, '', 0, 7, '1900-01-01', 0, 0),
(1043, 10, 106, 108, '', 2, 0, '1900-01-01', 0, 0),
(1044, 10, 107, 102, 'Grape', 0, 0, '1900-01-01', 0, 0),
(1045, 10, 107, 103, '', 0, 0, '1900-01-01', 0, 100),
(1046, 10, 107, 104, 'Merlot', 0, 0, '1900-01-01', 0, 0),
(1047, 10, 107, 105, 'B', 0, 0, '1900-01-01', 0, 0),
(1048, 10, 107, 106, '', 0, 0, '2022-01-01', 0, 0),
(1049, 10, 107, 107, '', 0, 5, '1900-01-01', 0, 0),
(1050, 10, 107, 108, '', 3, 0, '1900-01-01', 0, 0),
(1051, 10, 108, 102, 'Beet', 0, 0, '1900-01-01', 0, 0),
(1052, 10, 108, 103, '', 0, 0, '1900-01-01', 0, 101),
(1053, 10, 108, 105, 'A', 0, 0, '1900-01-01', 0, 0),
(1054, 10, 108, 106, '', 0, 0, '2023-01-01', 0, 0),
(1055, 10, 108, 107, '', 0, 4.5, '1900-01-01', 0, 0),
(1056, 10, 108, 108, '', 1, 0, '1900-01-01', 0, 0),
(1057, 10, 109, 102, 'Mango', 0, 0, '1900-01-01', 0, 0),
(1058, 10, 109, 103, '', 0, 0, '1900-01-01', 0, 100),
(1059, 10, 109, 104, 'Kent', 0, 0, '1900-01-01', 0, 0),
(1060, 10, 109, 106, '', 0, 0, '2021-01-01', 0, 0),
(1061, 10, 109, 107, '', 0, 9, '1900-01-01', 0, 0),
(1062, 10, 109, 108, '', 2, 0, '1900-01-01', 0, 0),
(1063, 10, 110, 102, 'Kale', 0, 0, '1900-01-01', 0, 0),
(1064, 10, 110, 103, '', 0, 0, '1900-01-01', 0, 101),
(1065, 10, 110, 105, 'B', 0, 0, '1900-01-01', 0, 0),
(1066, 10, 110, 106, '', 0, 0, '2022-01-01', 0, 0),
(1067, 10, 110, 107, '', 0, 1.5, '1900-01-01', 0, 0),
(1068, 10, 110, 108, '', 3, 0, '1900-01-01', 0, 0),
(1069, 10, 111, 102, 'Lime', 0, 0, '1900-01-01', 0, 0),
(1070, 10, 111, 103, '', 0, 0, '1900-01-01', 0, 100),
(1071, 10, 111, 104, 'Tahiti', 0, 0, '1900-01-01', 0, 0),
(1072, 10, 111, 105, 'A', 0, 0, '1900-01-01', 0, 0),
(1073, 10, 111, 106, '', 0, 0, '2023-01-01', 0, 0),
(1074, 10, 111, 107, '', 0, 2.75, '1900-01-01', 0, 0),
(1075, 10, 111, 108, '', 4, 0, '1900-01-01', 0, 0),
(1076, 11, 120, 122, 'Ada', 0, 0, '1900-01-01', 0, 0),
(1077, 11, 120, 125, '', 7, 0, '1900-01-01', 0, 0),
(1078, 11, 121, 122, 'Ben', 0, 0, '1900-01-01', 0, 0),
(1079, 11, 121, 125, '', 9, 0, '1900-01-01', 0, 0),
(1080, 11, 122, 122, 'Cy', 0, 0, '1900-01-01', 0, 0),
(1081, 11, 122, 125, '', 4, 0, '1900-01-01', 0, 0),
(1082, 12, 130, 132, 'Delta', 0, 0, '1900-01-01', 0, 0),
(1083, 12, 130, 133, 'Durban', 0, 0, '1900-01-01', 0, 0),
(1084, 12, 130, 134, '', 3, 0, '1900-01-01', 0, 0),
(1085, 12, 131, 132, 'Echo', 0, 0, '1900-01-01', 0, 0),
(1086, 12, 131, 133, 'East London', 0, 0, '1900-01-01', 0, 0),
(1087, 12, 131, 134, '', 5, 0, '1900-01-01', 0, 0),
(1088, 12, 132, 132, 'Foxtrot', 0, 0, '1900-01-01', 0, 0),
(1089, 12, 132, 133, 'Flagstaff', 0, 0, '1900-01-01', 0, 0),
(1090, 12, 132, 134, '', 4, 0, '1900-01-01', 0, 0);

-- Wizard and tabs. /pages/wizard: a registration wizard of four tabs (Patient details, Adult
-- or baby, Office use for userType 2 and up, Consent) under the field names the code hard-codes for the
-- patient type, its adult and baby sections and the registration mail; item 300 has its wizard
-- completed. /pages/tabs: a form of four tabs without a wizard (Staff only for userType 2 and up) whose
-- questions show others through the "Visible" action: a radio list, a picklist and a check list. Fields
-- sit in a group inside their tab, the only parent the designer offers a field.
INSERT INTO `surfaceaction` (`recId`, `actionType`, `action`, `isActive`) VALUES (30, 3, 'Visible', 1);
INSERT INTO `surface` (`recId`, `name`, `surface`, `isActive`, `isWizzard`) VALUES
(30, 'wizard', 'Registration wizard', 1, 1),
(31, 'tabs', 'Tabbed form', 1, 0);
INSERT INTO `surfacegridoptions` (`recId`, `surfaceId`, `allowEdit`, `allowView`, `allowRemove`, `allowClone`, `allowFilter`, `surfaceGridEditTypeId`, `pagingCount`) VALUES
(30, 30, 1, 1, 1, 1, 1, 1, 0),
(31, 31, 1, 1, 1, 1, 1, 1, 0);
INSERT INTO `canvas` (`recId`, `name`, `display`, `surfaceId`, `control`) VALUES
(30, 'wizard', 'Registration wizard', 30, ''),
(31, 'tabs', 'Tabbed form', 31, '');
INSERT INTO `surfacelookupcategory` (`recId`, `lookupCategory`, `isActive`) VALUES
(300, 'Patient types', 1),
(301, 'Yes or no', 1),
(302, 'Symptoms', 1);
INSERT INTO `surfacelookup` (`recId`, `categoryId`, `display`, `isActive`) VALUES
(300, 300, 'Adult', 1),
(301, 300, 'Baby', 1),
(302, 301, 'Yes', 1),
(303, 301, 'No', 1),
(304, 302, 'Cough', 1),
(305, 302, 'Fever', 1);
INSERT INTO `surfacefield` (`recId`, `surfaceId`, `surfaceFieldName`, `surfaceFieldDisplay`, `surfaceFieldTypeId`, `sequence`, `parentId`, `isActive`, `isGrid`, `lookupCategory`, `accessLevel`, `isAutoPostback`, `actionType`, `action`, `actionSource`, `actionValue`) VALUES
(300, 30, 'PatientInformation', 'Patient details', 1, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(301, 30, 'PatientInformation_PatientDetails', 'Patient details', 2, 2, 300, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(302, 30, 'PatientType_PatientType_PatientType', 'Patient type', 6, 3, 301, 1, 1, 300, 0, 0, 0, 0, 0, ''),
(303, 30, 'PatientInformation_PatientDetails_FirstNames', 'First names', 3, 4, 301, 1, 1, 0, 0, 0, 0, 0, 0, ''),
(304, 30, 'PatientInformation_PatientDetails_Surname', 'Surname', 3, 5, 301, 1, 1, 0, 0, 0, 0, 0, 0, ''),
(305, 30, 'PatientInformation_PatientDetails_EmailAddress', 'Email address', 3, 6, 301, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(306, 30, 'PatientInformation_PatientDetails_EmailSent', 'Email sent', 8, 7, 301, 1, 1, 0, 0, 0, 0, 0, 0, ''),
(307, 30, 'PatientSections', 'Adult or baby', 1, 8, 0, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(318, 30, 'PatientSections_Details', 'Details', 2, 9, 307, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(308, 30, 'PatientInformation_PatientDetails_IDPassportNumber', 'ID or passport number', 3, 9, 318, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(309, 30, 'PatientInformation_PatientDetails_BirthWeightkg', 'Birth weight (kg)', 5, 10, 318, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(310, 30, 'PatientInformation_SpouseDetailsifapplicable', 'Spouse details', 2, 11, 307, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(311, 30, 'PatientInformation_SpouseDetailsifapplicable_Name', 'Spouse name', 3, 12, 310, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(312, 30, 'PatientInformation_MotherDetails', 'Mother details', 2, 13, 307, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(313, 30, 'PatientInformation_MotherDetails_Name', 'Mother name', 3, 14, 312, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(314, 30, 'Office', 'Office use', 1, 15, 0, 1, 0, 0, 2, 0, 0, 0, 0, ''),
(319, 30, 'Office_Details', 'Details', 2, 16, 314, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(315, 30, 'Office_Notes', 'Office notes', 3, 16, 319, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(316, 30, 'Consent', 'Consent', 1, 17, 0, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(337, 30, 'Consent_Details', 'Details', 2, 18, 316, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(317, 30, 'Consent_Agree', 'I agree', 8, 18, 337, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(320, 31, 'General', 'General', 1, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(333, 31, 'General_Details', 'Details', 2, 2, 320, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(321, 31, 'TabsName', 'Name', 3, 2, 333, 1, 1, 0, 0, 0, 0, 0, 0, ''),
(322, 31, 'TabsSmoker', 'Do you smoke?', 17, 3, 333, 1, 0, 301, 0, 1, 0, 0, 0, ''),
(323, 31, 'TabsPerDay', 'Cigarettes a day', 3, 4, 333, 1, 0, 0, 0, 0, 3, 30, 322, 'Yes'),
(324, 31, 'Health', 'Health', 1, 5, 0, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(334, 31, 'Health_Details', 'Details', 2, 6, 324, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(325, 31, 'TabsAllergy', 'Any allergies?', 6, 6, 334, 1, 0, 301, 0, 1, 0, 0, 0, ''),
(326, 31, 'TabsAllergyDetail', 'Which allergies', 3, 7, 334, 1, 0, 0, 0, 0, 3, 30, 325, 'Yes'),
(327, 31, 'TabsSymptoms', 'Symptoms', 20, 8, 334, 1, 0, 302, 0, 1, 0, 0, 0, ''),
(328, 31, 'TabsFeverDays', 'Days of fever', 3, 9, 334, 1, 0, 0, 0, 0, 3, 30, 327, 'Fever'),
(329, 31, 'Staff', 'Staff only', 1, 10, 0, 1, 0, 0, 2, 0, 0, 0, 0, ''),
(335, 31, 'Staff_Details', 'Details', 2, 11, 329, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(330, 31, 'TabsStaffNote', 'Staff note', 3, 11, 335, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(331, 31, 'Other', 'Other', 1, 12, 0, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(336, 31, 'Other_Details', 'Details', 2, 13, 331, 1, 0, 0, 0, 0, 0, 0, 0, ''),
(332, 31, 'TabsOther', 'Anything else', 3, 13, 336, 1, 0, 0, 0, 0, 0, 0, 0, '');
INSERT INTO `surfacefield` (`recId`, `surfaceId`, `surfaceFieldName`, `surfaceFieldDisplay`, `surfaceFieldTypeId`, `sequence`, `parentId`, `isActive`, `isControlled`, `controlledValue`) VALUES
(338, 30, 'PatientInformation_PatientDetails_PatientNumber', 'Patient number', 4, 7, 301, 1, 1, '1000');
INSERT INTO `surfaceitem` (`recId`, `surfaceId`, `createdBy`, `dateCreated`, `isActive`, `isWizardCompleted`) VALUES
(300, 30, 1, '2026-03-01 09:00:00', 1, 1),
(310, 31, 1, '2026-03-02 09:00:00', 1, 0);
INSERT INTO `surfacefielddata` (`recId`, `surfaceId`, `surfaceItemId`, `surfaceFieldID`, `surfaceFieldValueChar`, `surfaceFieldValueBool`, `surfaceFieldLookupID`) VALUES
(3000, 30, 300, 302, '', 0, 300),
(3001, 30, 300, 303, 'Wendy', 0, 0),
(3002, 30, 300, 304, 'Wizard', 0, 0),
(3003, 30, 300, 306, '', 1, 0),
(3010, 31, 310, 321, 'Tess Tabs', 0, 0),
(3011, 31, 310, 322, '', 0, 303);

-- Records (create, save, edit, view, clone, delete) on a surface with a field of every type the
-- form offers: /pages/alltypes in its own control, /pages/alltypesgrid in the grid control. Its child
-- surface alltypeskids hangs under the first record. The start modes each have a small surface:
-- startform (opens on the form), startcompare (opens on the compare columns), startview (its Open
-- button opens a record in the view through Session["surfaceItemId"]) and examnumbers (STUD-1's
-- exam-number field; with no codes left, New shows "All Exam Numbers used").
INSERT INTO `surface` (`recId`, `name`, `surface`, `isActive`, `isDefaultToForm`, `isComparable`, `columnCount`) VALUES
(20, 'alltypes', 'Every field type', 1, 0, 0, 0),
(21, 'alltypeskids', 'Every field type: parts', 1, 0, 0, 0),
(22, 'startform', 'Start: form', 1, 1, 0, 0),
(23, 'startcompare', 'Start: compare', 1, 0, 1, 2),
(24, 'startview', 'Start: view', 1, 0, 0, 0),
(25, 'examnumbers', 'Start: exam numbers', 1, 0, 0, 0);
INSERT INTO `canvas` (`recId`, `name`, `display`, `surfaceId`, `control`) VALUES
(20, 'alltypes', 'Every field type', 20, ''),
(21, 'alltypesgrid', 'Every field type (grid)', 20, 'surface/surface_grid.ascx'),
(22, 'startform', 'Start: form', 22, ''),
(23, 'startcompare', 'Start: compare', 23, ''),
(24, 'startview', 'Start: view', 24, ''),
(25, 'examnumbers', 'Start: exam numbers', 25, '');
INSERT INTO `surfacegridoptions` (`recId`, `surfaceId`, `allowEdit`, `allowView`, `allowRemove`, `allowClone`, `allowFilter`, `surfaceGridEditTypeId`, `pagingCount`) VALUES
(20, 20, 1, 1, 1, 1, 1, 1, 100),
(21, 21, 1, 1, 1, 1, 0, 1, 0),
(22, 22, 1, 1, 1, 1, 0, 1, 0),
(23, 23, 1, 1, 1, 1, 0, 1, 0),
(24, 24, 1, 1, 1, 1, 0, 1, 0),
(25, 25, 1, 1, 1, 1, 0, 1, 0);
INSERT INTO `surfacelookupcategory` (`recId`, `lookupCategory`, `isActive`) VALUES
(200, 'Shades', 1),
(201, 'Sizes', 1),
(202, 'Features', 1);
INSERT INTO `surfacelookup` (`recId`, `categoryId`, `display`, `isActive`) VALUES
(200, 200, 'Amber', 1),
(201, 200, 'Teal', 1),
(202, 200, 'Violet', 1),
(203, 201, 'Small', 1),
(204, 201, 'Medium', 1),
(205, 201, 'Large', 1),
(206, 202, 'Garden', 1),
(207, 202, 'Garage', 1),
(208, 202, 'Pool', 1);
INSERT INTO `content` (`recId`, `title`, `contentHTML`, `isActive`) VALUES
(200, 'Every field type intro', '<p class="intro">Fill in every kind of field below.</p>', 1);
INSERT INTO `surfacefield` (`recId`, `surfaceId`, `surfaceFieldName`, `surfaceFieldDisplay`, `surfaceFieldTypeId`, `surfaceDateTypeId`, `sequence`, `parentId`, `isActive`, `isGrid`, `isFilter`, `isComparable`, `isReadOnly`, `isUnique`, `isControlled`, `alternateView`, `lookupCategory`, `relationalSurface`, `contentId`, `controlledValue`, `actionType`) VALUES
(200, 20, 'AtRecord', 'Record', 1, 0, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(201, 20, 'AtMain', 'Main', 2, 0, 2, 200, 1, 0, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(202, 20, 'AtIntro', 'Intro', 16, 0, 3, 201, 1, 0, 0, 0, 0, 0, 0, 0, 0, '', 200, '', 0),
(203, 20, 'AtCode', 'Code', 3, 0, 4, 201, 1, 1, 0, 0, 0, 1, 0, 0, 0, '', 0, '', 0),
(204, 20, 'AtTitle', 'Title', 3, 0, 5, 201, 1, 1, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(205, 20, 'AtCount', 'Count', 4, 0, 6, 201, 1, 1, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(206, 20, 'AtPrice', 'Price', 5, 0, 7, 201, 1, 1, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(207, 20, 'AtBorn', 'Born', 7, 0, 8, 201, 1, 1, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(208, 20, 'AtYear', 'Year', 7, 3, 9, 201, 1, 0, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(209, 20, 'AtShade', 'Shade', 6, 0, 10, 201, 1, 1, 0, 0, 0, 0, 0, 0, 200, '', 0, '', 0),
(210, 20, 'AtSize', 'Size', 17, 0, 11, 201, 1, 0, 0, 0, 0, 0, 0, 0, 201, '', 0, '', 0),
(211, 20, 'AtActive', 'Active', 8, 0, 12, 201, 1, 1, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(212, 20, 'AtFeatures', 'Features', 20, 0, 13, 201, 1, 0, 0, 0, 0, 0, 0, 0, 202, '', 0, '', 0),
(213, 20, 'AtExtras', 'Extras', 20, 0, 14, 201, 1, 0, 0, 0, 0, 0, 0, 1, 202, '', 0, '', 0),
(214, 20, 'AtTags', 'Tags', 15, 0, 15, 201, 1, 0, 0, 0, 0, 0, 0, 0, 202, '', 0, '', 0),
(215, 20, 'AtNotes', 'Notes', 9, 0, 16, 201, 1, 0, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(216, 20, 'AtAddress', 'Address', 26, 0, 17, 201, 1, 0, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(217, 20, 'AtPhoto', 'Photo', 30, 0, 18, 201, 1, 0, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(218, 20, 'AtRef', 'Reference', 3, 0, 19, 201, 1, 0, 0, 0, 1, 0, 0, 0, 0, '', 0, '', 0),
(219, 20, 'AtRate', 'Rate', 25, 0, 20, 201, 1, 0, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(220, 20, 'AtSerial', 'Serial', 4, 0, 21, 201, 1, 0, 0, 0, 0, 0, 1, 0, 0, '', 0, '100', 0),
(221, 20, 'AtParts', 'Parts', 11, 0, 22, 201, 1, 0, 0, 0, 0, 0, 0, 0, 0, 'alltypeskids', 0, '', 0),
(230, 21, 'ParentSurfaceItemId', 'Parent', 4, 0, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(231, 21, 'KidName', 'Part name', 3, 0, 2, 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(240, 22, 'SfName', 'Name', 3, 0, 1, 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(250, 23, 'ScName', 'Name', 3, 0, 1, 0, 1, 1, 1, 1, 0, 0, 0, 0, 0, '', 0, '', 0),
(251, 23, 'ScScore', 'Score', 4, 0, 2, 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(260, 24, 'SvName', 'Name', 3, 0, 1, 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(261, 24, 'SvOpen', 'Open', 24, 0, 2, 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, '', 24, '', 0),
(270, 25, 'ExName', 'Name', 3, 0, 1, 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 0),
(271, 25, 'ExNumber', 'Exam number', 25, 0, 2, 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, '', 0, '', 7);
INSERT INTO `surfaceitem` (`recId`, `surfaceId`, `createdBy`, `dateCreated`, `isActive`) VALUES
(200, 20, 1, '2026-01-12 09:00:00', 1),
(201, 20, 1, '2026-02-14 10:00:00', 1),
(202, 20, 2, '2026-03-16 11:00:00', 1),
(203, 21, 1, '2026-01-12 09:10:00', 1),
(204, 21, 1, '2026-01-12 09:20:00', 1),
(205, 23, 1, '2026-01-20 08:00:00', 1),
(206, 23, 1, '2026-01-21 08:00:00', 1),
(207, 24, 1, '2026-01-22 08:00:00', 1),
(208, 24, 1, '2026-01-23 08:00:00', 1);
INSERT INTO `surfacefielddata` (`recId`, `surfaceId`, `surfaceItemId`, `surfaceFieldID`, `surfaceFieldValueChar`, `surfaceFieldValueNum`, `surfaceFieldValueDecimal`, `surfaceFieldValueDate`, `surfaceFieldValueBool`, `surfaceFieldLookupID`) VALUES
(2000, 20, 200, 203, 'AT-200', 0, 0, '1900-01-01', 0, 0),
(2001, 20, 200, 204, 'Harbour cottage', 0, 0, '1900-01-01', 0, 0),
(2002, 20, 200, 205, '', 3, 0, '1900-01-01', 0, 0),
(2003, 20, 200, 206, '', 0, 1250.75, '1900-01-01', 0, 0),
(2004, 20, 200, 207, '', 0, 0, '1988-05-09', 0, 0),
(2005, 20, 200, 208, '', 0, 0, '1971-01-01', 0, 0),
(2006, 20, 200, 209, '', 0, 0, '1900-01-01', 0, 201),
(2007, 20, 200, 210, '', 0, 0, '1900-01-01', 0, 204),
(2008, 20, 200, 211, '', 0, 0, '1900-01-01', 1, 0),
(2009, 20, 200, 212, '206~R~~|~~R~~|~208~R~~|~', 0, 0, '1900-01-01', 0, 0),
(2010, 20, 200, 213, '207~R~~|~', 0, 0, '1900-01-01', 0, 0),
(2011, 20, 200, 214, '206,207', 0, 0, '1900-01-01', 0, 0),
(2012, 20, 200, 215, 'Two bedrooms,\nsea view.', 0, 0, '1900-01-01', 0, 0),
(2013, 20, 200, 216, '~1~12 Quay Road~|~~2~Harbour~|~~3~Hout Bay~|~~4~7806~|~~5~South Africa~|~~6~', 0, 0, '1900-01-01', 0, 0),
(2014, 20, 200, 217, '', 0, 0, '1900-01-01', 0, 0),
(2015, 20, 200, 218, 'REF-200', 0, 0, '1900-01-01', 0, 0),
(2016, 20, 200, 219, '', 0, 12.5, '1900-01-01', 0, 0),
(2017, 20, 200, 220, '', 98, 0, '1900-01-01', 0, 0),
(2018, 20, 201, 203, 'AT-201', 0, 0, '1900-01-01', 0, 0),
(2019, 20, 201, 204, 'Mountain cabin', 0, 0, '1900-01-01', 0, 0),
(2020, 20, 201, 205, '', 7, 0, '1900-01-01', 0, 0),
(2021, 20, 201, 206, '', 0, 899.5, '1900-01-01', 0, 0),
(2022, 20, 201, 207, '', 0, 0, '1979-12-24', 0, 0),
(2023, 20, 201, 208, '', 0, 0, '2002-01-01', 0, 0),
(2024, 20, 201, 209, '', 0, 0, '1900-01-01', 0, 202),
(2025, 20, 201, 210, '', 0, 0, '1900-01-01', 0, 205),
(2026, 20, 201, 211, '', 0, 0, '1900-01-01', 0, 0),
(2027, 20, 201, 212, '~R~~|~207~R~~|~~R~~|~', 0, 0, '1900-01-01', 0, 0),
(2028, 20, 201, 214, '208', 0, 0, '1900-01-01', 0, 0),
(2029, 20, 201, 215, 'Wood stove.', 0, 0, '1900-01-01', 0, 0),
(2030, 20, 201, 218, 'REF-201', 0, 0, '1900-01-01', 0, 0),
(2031, 20, 201, 220, '', 99, 0, '1900-01-01', 0, 0),
(2032, 20, 202, 203, 'AT-202', 0, 0, '1900-01-01', 0, 0),
(2033, 20, 202, 204, 'City loft', 0, 0, '1900-01-01', 0, 0),
(2034, 20, 202, 205, '', 1, 0, '1900-01-01', 0, 0),
(2035, 20, 202, 206, '', 0, 2100, '1900-01-01', 0, 0),
(2036, 20, 202, 209, '', 0, 0, '1900-01-01', 0, 200),
(2037, 20, 202, 211, '', 0, 0, '1900-01-01', 1, 0),
(2038, 20, 202, 220, '', 100, 0, '1900-01-01', 0, 0),
(2039, 21, 203, 230, '', 200, 0, '1900-01-01', 0, 0),
(2040, 21, 203, 231, 'Boat shed', 0, 0, '1900-01-01', 0, 0),
(2041, 21, 204, 230, '', 200, 0, '1900-01-01', 0, 0),
(2042, 21, 204, 231, 'Jetty', 0, 0, '1900-01-01', 0, 0),
(2043, 23, 205, 250, 'Plan A', 0, 0, '1900-01-01', 0, 0),
(2044, 23, 205, 251, '', 61, 0, '1900-01-01', 0, 0),
(2045, 23, 206, 250, 'Plan B', 0, 0, '1900-01-01', 0, 0),
(2046, 23, 206, 251, '', 74, 0, '1900-01-01', 0, 0),
(2047, 24, 207, 260, 'First visit', 0, 0, '1900-01-01', 0, 0),
(2048, 24, 208, 260, 'Second visit', 0, 0, '1900-01-01', 0, 0);

-- Child records inside a record: the family surface holds child grids of members (opened in the
-- child modal; a member holds a grid of phones, the child of a child), of the two latest members
-- (controlled, read-only), of pets (edited a row in place) and of chores (the whole grid edited at
-- once, saved with the family). /pages/family is the one to try by hand; families 510-560 belong to
-- one test each. The families and the pets also open in the grid control:
-- /pages/familygrid (its View shows a family read-only) and /pages/familypetsgrid.
INSERT INTO `surface` (`recId`, `name`, `surface`, `isActive`) VALUES
(50, 'family', 'Family', 1),
(51, 'familymember', 'Family member', 1),
(52, 'familyphone', 'Phone', 1),
(53, 'familypet', 'Pet', 1),
(54, 'familychore', 'Chore', 1);
INSERT INTO `surfacefield` (`recId`, `surfaceId`, `surfaceFieldName`, `surfaceFieldDisplay`, `surfaceFieldTypeId`, `sequence`, `parentId`, `isActive`, `isGrid`, `isReadOnly`, `isControlled`, `relationalSurface`, `relationalValues`) VALUES
(500, 50, 'Family', 'Family', 1, 1, 0, 1, 0, 0, 0, '', ''),
(501, 50, 'FamilyGeneral', 'General', 2, 2, 500, 1, 0, 0, 0, '', ''),
(502, 50, 'FamilyName', 'Family name', 3, 3, 501, 1, 1, 0, 0, '', ''),
(503, 50, 'Members', 'Members', 11, 4, 501, 1, 0, 0, 0, 'familymember', ''),
(504, 50, 'RecentMembers', 'Latest two members', 11, 5, 501, 1, 0, 1, 1, 'familymember', '2'),
(505, 50, 'Pets', 'Pets', 11, 6, 501, 1, 0, 0, 0, 'familypet', ''),
(506, 50, 'Chores', 'Chores', 11, 7, 501, 1, 0, 0, 0, 'familychore', ''),
(510, 51, 'Member', 'Member', 1, 1, 0, 1, 0, 0, 0, '', ''),
(511, 51, 'MemberGeneral', 'General', 2, 2, 510, 1, 0, 0, 0, '', ''),
(512, 51, 'MemberName', 'Name', 3, 3, 511, 1, 1, 0, 0, '', ''),
(513, 51, 'MemberAge', 'Age', 4, 4, 511, 1, 1, 0, 0, '', ''),
(514, 51, 'ParentSurfaceItemId', 'Family', 4, 5, 511, 1, 0, 0, 0, '', ''),
(515, 51, 'Phones', 'Phones', 11, 6, 511, 1, 0, 0, 0, 'familyphone', ''),
(520, 52, 'Phone', 'Phone', 1, 1, 0, 1, 0, 0, 0, '', ''),
(521, 52, 'PhoneGeneral', 'General', 2, 2, 520, 1, 0, 0, 0, '', ''),
(522, 52, 'PhoneNumber', 'Number', 3, 3, 521, 1, 1, 0, 0, '', ''),
(523, 52, 'ParentSurfaceItemId', 'Member', 4, 4, 521, 1, 0, 0, 0, '', ''),
(530, 53, 'Pet', 'Pet', 1, 1, 0, 1, 0, 0, 0, '', ''),
(531, 53, 'PetGeneral', 'General', 2, 2, 530, 1, 0, 0, 0, '', ''),
(532, 53, 'PetName', 'Name', 3, 3, 531, 1, 1, 0, 0, '', ''),
(533, 53, 'PetLegs', 'Legs', 4, 4, 531, 1, 1, 0, 0, '', ''),
(534, 53, 'ParentSurfaceItemId', 'Family', 4, 5, 531, 1, 0, 0, 0, '', ''),
(535, 53, 'PetNotes', 'Notes', 9, 6, 531, 1, 1, 0, 0, '', ''),
(540, 54, 'Chore', 'Chore', 1, 1, 0, 1, 0, 0, 0, '', ''),
(541, 54, 'ChoreGeneral', 'General', 2, 2, 540, 1, 0, 0, 0, '', ''),
(542, 54, 'ChoreName', 'Chore', 3, 3, 541, 1, 1, 0, 0, '', ''),
(543, 54, 'ChoreHours', 'Hours', 5, 4, 541, 1, 1, 0, 0, '', ''),
(544, 54, 'ParentSurfaceItemId', 'Family', 4, 5, 541, 1, 0, 0, 0, '', '');
-- Edit types: 1 the child's own control in the modal, 2 a row in place, 3 the whole grid.
INSERT INTO `surfacegridoptions` (`recId`, `surfaceId`, `allowEdit`, `allowView`, `allowRemove`, `allowClone`, `allowFilter`, `showAggregate`, `surfaceGridEditTypeId`, `pagingCount`) VALUES
(50, 50, 1, 1, 1, 1, 1, 0, 1, 10),
(51, 51, 1, 1, 1, 1, 1, 1, 1, 10),
(52, 52, 1, 1, 1, 1, 1, 0, 1, 10),
(53, 53, 1, 1, 1, 1, 1, 1, 2, 50),
(54, 54, 1, 1, 1, 1, 1, 1, 3, 50);
INSERT INTO `surfacegridaggregate` (`recId`, `surfaceId`, `surfaceFieldId`) VALUES
(500, 51, 513),
(501, 53, 533),
(502, 54, 543);
INSERT INTO `canvas` (`recId`, `name`, `display`, `surfaceId`, `control`) VALUES
(50, 'family', 'Families', 50, ''),
(51, 'familygrid', 'Families (grid)', 50, 'surface/surface_grid.ascx'),
(52, 'familypetsgrid', 'Pets (grid)', 53, 'surface/surface_grid.ascx');
INSERT INTO `surfaceitem` (`recId`, `surfaceId`, `createdBy`, `dateCreated`, `isActive`) VALUES
(500, 50, 1, '2026-01-05 09:00:00', 1),
(501, 51, 1, '2026-01-05 09:01:00', 1),
(502, 51, 1, '2026-01-05 09:02:00', 1),
(503, 52, 1, '2026-01-05 09:03:00', 1),
(504, 53, 1, '2026-01-05 09:04:00', 1),
(505, 53, 1, '2026-01-05 09:05:00', 1),
(506, 54, 1, '2026-01-05 09:06:00', 1),
(507, 54, 1, '2026-01-05 09:07:00', 1),
(510, 50, 1, '2026-01-06 09:00:00', 1),
(511, 51, 1, '2026-01-06 09:01:00', 1),
(512, 51, 1, '2026-01-06 09:02:00', 1),
(513, 51, 1, '2026-01-06 09:03:00', 1),
(520, 50, 1, '2026-01-07 09:00:00', 1),
(521, 51, 1, '2026-01-07 09:01:00', 1),
(530, 50, 1, '2026-01-08 09:00:00', 1),
(531, 53, 1, '2026-01-08 09:01:00', 1),
(532, 53, 1, '2026-01-08 09:02:00', 1),
(533, 54, 1, '2026-01-08 09:03:00', 1),
(534, 54, 1, '2026-01-08 09:04:00', 1),
(535, 53, 1, '2026-01-08 09:05:00', 1),
(536, 54, 1, '2026-01-08 09:06:00', 1),
(540, 50, 1, '2026-01-09 09:00:00', 1),
(541, 51, 1, '2026-01-09 09:01:00', 1),
(550, 50, 1, '2026-01-10 09:00:00', 1),
(551, 54, 1, '2026-01-10 09:01:00', 1),
(552, 54, 1, '2026-01-10 09:02:00', 1),
(560, 50, 1, '2026-01-11 09:00:00', 1),
(561, 51, 1, '2026-01-11 09:01:00', 1);
INSERT INTO `surfacefielddata` (`recId`, `surfaceId`, `surfaceItemId`, `surfaceFieldID`, `surfaceFieldValueChar`, `surfaceFieldValueNum`, `surfaceFieldValueDecimal`) VALUES
(5000, 50, 500, 502, 'Mokoena', 0, 0),
(5001, 51, 501, 512, 'Thabo', 0, 0),
(5002, 51, 501, 513, '', 41, 0),
(5003, 51, 501, 514, '', 500, 0),
(5004, 51, 502, 512, 'Lerato', 0, 0),
(5005, 51, 502, 513, '', 12, 0),
(5006, 51, 502, 514, '', 500, 0),
(5007, 52, 503, 522, '082 555 0101', 0, 0),
(5008, 52, 503, 523, '', 501, 0),
(5009, 53, 504, 532, 'Rex', 0, 0),
(5010, 53, 504, 533, '', 4, 0),
(5011, 53, 504, 534, '', 500, 0),
(5012, 53, 505, 532, 'Polly', 0, 0),
(5013, 53, 505, 533, '', 2, 0),
(5014, 53, 505, 534, '', 500, 0),
(5015, 54, 506, 542, 'Dishes', 0, 0),
(5016, 54, 506, 543, '', 0, 1.5),
(5017, 54, 506, 544, '', 500, 0),
(5018, 54, 507, 542, 'Garden', 0, 0),
(5019, 54, 507, 543, '', 0, 2.25),
(5020, 54, 507, 544, '', 500, 0),
(5100, 50, 510, 502, 'Listing family', 0, 0),
(5101, 51, 511, 512, 'Oldest Ora', 0, 0),
(5102, 51, 511, 513, '', 70, 0),
(5103, 51, 511, 514, '', 510, 0),
(5104, 51, 512, 512, 'Middle Mpho', 0, 0),
(5105, 51, 512, 513, '', 40, 0),
(5106, 51, 512, 514, '', 510, 0),
(5107, 51, 513, 512, 'Youngest Yusuf', 0, 0),
(5108, 51, 513, 513, '', 5, 0),
(5109, 51, 513, 514, '', 510, 0),
(5200, 50, 520, 502, 'Modal family', 0, 0),
(5201, 51, 521, 512, 'Modal Mandla', 0, 0),
(5202, 51, 521, 513, '', 30, 0),
(5203, 51, 521, 514, '', 520, 0),
(5300, 50, 530, 502, 'Inline family', 0, 0),
(5301, 53, 531, 532, 'Inline Bingo', 0, 0),
(5302, 53, 531, 533, '', 4, 0),
(5303, 53, 531, 534, '', 530, 0),
(5304, 53, 532, 532, 'Inline Kitty', 0, 0),
(5305, 53, 532, 533, '', 4, 0),
(5306, 53, 532, 534, '', 530, 0),
(5307, 54, 533, 542, 'Inline Sweep', 0, 0),
(5308, 54, 533, 543, '', 0, 1),
(5309, 54, 533, 544, '', 530, 0),
(5310, 54, 534, 542, 'Inline Cook', 0, 0),
(5311, 54, 534, 543, '', 0, 2),
(5312, 54, 534, 544, '', 530, 0),
(5313, 53, 535, 532, 'Grid Goldie', 0, 0),
(5314, 53, 535, 533, '', 0, 0),
(5315, 53, 535, 534, '', 0, 0),
(5319, 53, 535, 535, '', 0, 0),
(5316, 54, 536, 542, 'Grid Iron', 0, 0),
(5317, 54, 536, 543, '', 0, 3),
(5318, 54, 536, 544, '', 0, 0),
(5400, 50, 540, 502, 'Removal family', 0, 0),
(5401, 51, 541, 512, 'Removed Rudi', 0, 0),
(5402, 51, 541, 513, '', 50, 0),
(5403, 51, 541, 514, '', 540, 0),
(5500, 50, 550, 502, 'Saving family', 0, 0),
(5501, 54, 551, 542, 'Saved Shopping', 0, 0),
(5502, 54, 551, 543, '', 0, 1),
(5503, 54, 551, 544, '', 550, 0),
(5504, 54, 552, 542, 'Saved Laundry', 0, 0),
(5505, 54, 552, 543, '', 0, 2.5),
(5506, 54, 552, 544, '', 550, 0),
(5600, 50, 560, 502, 'Open family', 0, 0),
(5601, 51, 561, 512, 'Open Olwethu', 0, 0),
(5602, 51, 561, 513, '', 20, 0),
(5603, 51, 561, 514, '', 560, 0);
