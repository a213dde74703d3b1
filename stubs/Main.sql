insert into product values (1, 'Single-phase meter', 'SP'), (2, 'Three-phase meter', 'TP');
insert into item values (1, 1, 'Starting current'), (2, 1, 'Creep test'), (3, 2, 'Error at Ib'), (4, 2, 'Insulation 4 kV');
